/*
 * Three-step tutorial around the entity at Sweden's coordinate, driven by NTimeUpdate. Each step
 * shows a textbox with a continue button on that coordinate and activates a pause event.
 * CAdvanceTutorial clears HyperTime.paused and counts one step. The next textbox appears only when
 * the step count matches and enough HyperTime has passed since the first one.
 */
using Assets.Scripts.EventSystem.Events;
using Zalvivo;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using UnityEngine;
using SollaVik;

public class Tutorial36 : TutorialBase
{
    /// <summary>
    /// Must hold an entity in the level, because its behaviour is later cast to SwedenBehaviour.
    /// </summary>
    Point swedenCoord = new Point(8, -2);

    //info1
    bool didShowInfo1 = false;
    string tutorialText1;

    //info2
    bool didShowInfo2 = false;
    string tutorialText2;

    //info3
    bool didShowInfo3 = false;
    string tutorialText3;
    //texts
    string continueBtn;

    //targets
    ICircuitEntityBehaviour sweden;

    SetPausedEvent pauseEvent = new SetPausedEvent();
    DelayEvent delay = new DelayEvent();

    TextboxEvent textboxEvent = new TextboxEvent();

    protected override void Begin()
    {
        Loc.Get(3008, str => tutorialText1 = str);
        Loc.Get(3009, str => tutorialText2 = str);
        Loc.Get(3010, str => tutorialText3 = str);
        Loc.Get(3001, str => continueBtn = str);

        modules.entities.GetEntityAt(swedenCoord, out sweden);

        delay.Init(modules);
        pauseEvent.Init(modules);
        textboxEvent.Init(modules);

        Messenger.AddListener<NTimeUpdate>(BehaviourTree);
        Messenger.AddListener<CAdvanceTutorial>(AdvanceTutorial);

        BehaviourTree();
    }

    /// <summary>
    /// Set once, when the first textbox shows; both later delays are measured from it.
    /// </summary>
    float startTime;

    /// <summary>
    /// Raised by CAdvanceTutorial; step two needs exactly 1 and step three exactly 2.
    /// </summary>
    int tutorialSteps;

    protected override void End()
    {
        Messenger.RemoveListener<NTimeUpdate>(BehaviourTree);
        Messenger.RemoveListener<CAdvanceTutorial>(AdvanceTutorial);
    }

    void AdvanceTutorial(Message msg = null)
    {
        HyperTime.paused = false;
        tutorialSteps++;
    }

    void BehaviourTree(Message msg = null)
    {
        // While paused nothing advances, so every step waits for CAdvanceTutorial to clear the
        // pause.
        if (HyperTime.paused)
            return;

        if(!didShowInfo1)
        {
            startTime = HyperTime.time;
            didShowInfo1 = true;
            textboxEvent.Anchor = TextboxEvent.type.ENTITY;
            textboxEvent.text = tutorialText1;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = continueBtn;
            textboxEvent.targetCoord = swedenCoord;
            textboxEvent.Activate();

            pauseEvent.paused = true;
            pauseEvent.Activate();
            // Returning after each step means at most one textbox opens per update.
            return;
        }

        // Example: with startTime 10 this box shows after time 13 and the third after 15, each
        // only once the matching continue has been sent.
        if (tutorialSteps == 1 && !didShowInfo2 && HyperTime.time > startTime + 3f)
        {
            didShowInfo2 = true;
            textboxEvent.Anchor = TextboxEvent.type.ENTITY;
            textboxEvent.text = tutorialText2;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = continueBtn;
            textboxEvent.targetCoord = swedenCoord;
            textboxEvent.Activate();
            
            pauseEvent.paused = true;
            pauseEvent.Activate();

            //sweden producing a bit more stuff
            ((SwedenBehaviour)sweden).ProdConsValue = 0.2f;
            return;
        }

        if (tutorialSteps == 2 && !didShowInfo3 && HyperTime.time > startTime + 5f)
        {
            didShowInfo3 = true;
            textboxEvent.Anchor = TextboxEvent.type.ENTITY;
            textboxEvent.text = tutorialText3;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = continueBtn;
            textboxEvent.targetCoord = swedenCoord;
            textboxEvent.Activate();
            
            pauseEvent.paused = true;
            pauseEvent.Activate();
            return;
        }
    }
}
