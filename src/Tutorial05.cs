/*
 * Runs a fixed, scripted tutorial in which each StepN shows a textbox or tap marker and then
 * subscribes a CheckStepN handler. That handler waits for one message type, unsubscribes itself
 * and calls the next step. The sequence starts on the first tension update, after a delay of 1. It
 * pauses the game to explain the cable, waits for an overload and grants one medium tower
 * currency. It then guides the player to select and delete the cable, loops through size,
 * selection and placement hints until an entity is placed, and finally hides the marker. End
 * removes every listener a step may have added.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Events;
using Zalvivo.Sim;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Assets.Scripts.EventSystem.Events;

/// <summary>
/// This class is at the moment custom made for each scenario. 
/// </summary>

public class Tutorial05 : TutorialBase
{
    /// <summary>
    /// Found in Begin at cableCoord. It stays Locked until Step3 clears the flag after the first
    /// overload.
    /// </summary>
    private ICircuitEntityBehaviour cable;

    /// <summary>
    /// cableCoord is the cable the player is led to select and delete. consumerCoord is the entity
    /// marked during the build loop.
    /// </summary>
    private Point cableCoord            = new Point(17, 19);
    private Point consumerCoord         = new Point(18, 19);

    /// <summary>
    /// These event objects are created once and reused. Steps change only some fields before
    /// Activate, so settings from earlier steps, such as the textbox button and label, carry over.
    /// </summary>
    private SetPausedEvent pauseEvent   = new SetPausedEvent();
    private TextboxEvent textboxEvent   = new TextboxEvent();
    private ShowTappMarker showTapp     = new ShowTappMarker();
    private HideTappMarker hideTapp     = new HideTappMarker();
    private DelayEvent delay            = new DelayEvent();

    /// <summary>
    /// Filled by the Loc.Get callbacks in Begin and read by later steps.
    /// </summary>
    string step1Text;
    string step1Btn;
    string step3Text;
    string step4Text;

    protected override void Begin()
    {
        SollaVik.Loc.Get(3000, (str) => { this.step1Text = str; });
        SollaVik.Loc.Get(3001, (str) => { this.step1Btn = str; });
        SollaVik.Loc.Get(3002, (str) => { this.step3Text = str; });
        SollaVik.Loc.Get(3003, (str) => { this.step4Text = str; });

        // Each event gets the modules here, before any step activates it.
        showTapp.Init(this.modules);
        hideTapp.Init(this.modules);
        textboxEvent.Init(this.modules);
        pauseEvent.Init(this.modules);

        delay.Init(modules);

        // The first tension update starts the sequence, and CheckStep0 removes itself so later
        // updates do nothing.
        SollaVik.Messenger.AddListener<NTensionUpdated>(CheckStep0);

        modules.entities.GetEntityAt<ICircuitEntityBehaviour>(cableCoord, out cable);
        cable.Data.Locked = true;
    }

    protected override void End()
    {
        // All listeners this class can add are removed, so the tutorial may end at whatever step
        // it reached.
        SollaVik.Messenger.RemoveListener<NTensionUpdated>(CheckStep0);
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep1);
        SollaVik.Messenger.RemoveListener<NOverloadedEntity>(CheckStep2);
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep3);
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep4);

        SollaVik.Messenger.RemoveListener<NSelectedEntity>(CheckStep5);
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(CheckStep6);
        SollaVik.Messenger.RemoveListener<NRemovedEntity>(CheckStep7);

        SollaVik.Messenger.RemoveListener<CSetEntityBuildSize>(LoopCheck_1);
        SollaVik.Messenger.RemoveListener<NSelectedEntity>(LoopCheck_2);
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(LoopCheck_3);
        SollaVik.Messenger.RemoveListener<NPlacedEntity>(LoopCheck_4);

    }

    void CheckStep0(NTensionUpdated msg)
    {
        SollaVik.Messenger.RemoveListener<NTensionUpdated>(CheckStep0);

        // Step1 is not called directly. The DelayEvent is given a Step1Event whose Activate calls
        // Step1, with a delay of 1.
        delay.evt = new Step1Event() { callback = Step1 };
        delay.delay = 1f;
        delay.Activate();
    }

    void Step1()
    {
        // Anchored on the cable with a button labelled step1Btn. CheckStep1 then waits for
        // CAdvanceTutorial.
        textboxEvent.Anchor     = TextboxEvent.type.ENTITY;
        textboxEvent.text       = step1Text;
        textboxEvent.showButton = true;
        textboxEvent.buttonLabel = step1Btn;
        textboxEvent.targetCoord = cableCoord;

        textboxEvent.Activate();

        // The game stays paused while this text is shown. Step2 unpauses it by activating the same
        // event with paused set to false.
        pauseEvent.paused = true;
        pauseEvent.Activate();


        SollaVik.Messenger.AddListener<CAdvanceTutorial>(CheckStep1);
    }

    /// <summary>
    /// Like every CheckStep handler, it unsubscribes before moving on, so a repeated message cannot
    /// run the next step twice.
    /// </summary>
    void CheckStep1(CAdvanceTutorial msg)
    {
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep1);
        Step2();
    }

    void Step2()
    {
        pauseEvent.paused = false;
        pauseEvent.Activate();

        SollaVik.Messenger.AddListener<NOverloadedEntity>(CheckStep2);
    }

    void CheckStep2(NOverloadedEntity msg)
    {
        SollaVik.Messenger.RemoveListener<NOverloadedEntity>(CheckStep2);
        Step3();
    }

    void Step3()
    {
        // Only the text changes, so the entity anchor, button and cable target set in Step1 still
        // apply.
        textboxEvent.text = step3Text;
        textboxEvent.Activate();

        // The cable is unlocked only once an overload has been seen.
        cable.Data.Locked = false;

        SollaVik.Messenger.AddListener<CAdvanceTutorial>(CheckStep3);
    }

    void CheckStep3(CAdvanceTutorial msg)
    {
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep3);
        Step4();
    }

    void Step4()
    {
        // Adds one TRANSMISSION_TOWER_MEDIUM to the currency before the medium size button is
        // pointed at.
        SollaVik.Messenger.Dispatch(new CUpdateCurrency() { type = CurrencyType.TRANSMISSION_TOWER_MEDIUM, amount = 1, mode = GenericStatus.ADD });

        textboxEvent.text = step4Text;
        // The anchor switches to a GUI element, while showButton and buttonLabel from Step1 remain
        // set.
        textboxEvent.uiHierarchyPath = "UI/ScreenSpace/DefaultPanel/CableSize/LayoutElement/BtnMedium";
        textboxEvent.Anchor = TextboxEvent.type.GUI;
        textboxEvent.Activate();


        SollaVik.Messenger.AddListener<CAdvanceTutorial>(CheckStep4);
    }

    void CheckStep4(CAdvanceTutorial msg)
    {
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(CheckStep4);
        Step5();
    }

    void Step5()
    {
        showTapp.Anchor = ShowTappMarker.type.ENTITY;
        showTapp.targetCoord = cableCoord;
        showTapp.Activate();

        SollaVik.Messenger.AddListener<NSelectedEntity>(CheckStep5);
    }

    void CheckStep5(NSelectedEntity msg)
    {
        // Selections of other entities are ignored, and the listener stays until the cable itself
        // is selected.
        if (msg.entity.Data.Coord != cableCoord) return;

        SollaVik.Messenger.RemoveListener<NSelectedEntity>(CheckStep5);
        Step6();
    }

    void Step6()
    {
        showTapp.Anchor = ShowTappMarker.type.GUI;
        showTapp.uiHierarchyPath = "UI/ScreenSpace/CableInfoPanel/BtnDelete";
        showTapp.Activate();

        // Two outcomes are watched. Deselecting returns to Step5 to mark the cable again, while
        // removing an entity moves to Step8. Whichever fires first removes both listeners.
        SollaVik.Messenger.AddListener<NDeselectedEntity>(CheckStep6);
        SollaVik.Messenger.AddListener<NRemovedEntity>(CheckStep7);
    }

    void CheckStep6(NDeselectedEntity msg)
    {
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(CheckStep6);
        SollaVik.Messenger.RemoveListener<NRemovedEntity>(CheckStep7);

        Step5();
    }

    void CheckStep7(NRemovedEntity msg)
    {
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(CheckStep6);
        SollaVik.Messenger.RemoveListener<NRemovedEntity>(CheckStep7);

        Step8();
    }

    void Step8()
    {
        LoopEnter();
    }

    /// <summary>
    /// Size changes, selection and deselection each rerun LoopCheck, and a placed entity leaves the
    /// loop. LoopCheck is called once here so a marker appears at once.
    /// </summary>
    void LoopEnter()
    {
        SollaVik.Messenger.AddListener<CSetEntityBuildSize>(LoopCheck_1);
        SollaVik.Messenger.AddListener<NSelectedEntity>(LoopCheck_2);
        SollaVik.Messenger.AddListener<NDeselectedEntity>(LoopCheck_3);
        SollaVik.Messenger.AddListener<NPlacedEntity>(LoopCheck_4);

        LoopCheck();
    }

    /// <summary>
    /// The listeners are removed before Step9 hides the marker, so no loop handler can show it
    /// again.
    /// </summary>
    void LoopExit()
    {
        SollaVik.Messenger.RemoveListener<CSetEntityBuildSize>(LoopCheck_1);
        SollaVik.Messenger.RemoveListener<NSelectedEntity>(LoopCheck_2);
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(LoopCheck_3);
        SollaVik.Messenger.RemoveListener<NPlacedEntity>(LoopCheck_4);

        Step9();
    }

    void LoopCheck_1(CSetEntityBuildSize msg)
    {
        LoopCheck();
    }


    void LoopCheck_2(NSelectedEntity msg)
    {
        LoopCheck();
    }

    void LoopCheck_3(NDeselectedEntity msg)
    {
        LoopCheck();
    }

    void LoopCheck_4(NPlacedEntity msg)
    {
        LoopExit();
    }

    void LoopCheck()
    {
        // Picks one marker in order: the medium size button until MEDIUM is chosen, then the
        // consumer until it is selected, then cableCoord. For example, with size MEDIUM and
        // nothing selected, consumerCoord is marked.
        if (EntityConstruction.EntitySize != EntityType.MEDIUM)
        {
            showTapp.Anchor = ShowTappMarker.type.GUI;
            showTapp.uiHierarchyPath = "UI/ScreenSpace/DefaultPanel/CableSize/LayoutElement/BtnMedium";
            showTapp.Activate();
        }
        else if (EntitySelector.CurrentlySelected == null ||  EntitySelector.CurrentlySelected.Data.Coord != consumerCoord)
        {
            showTapp.Anchor = ShowTappMarker.type.ENTITY;
            showTapp.targetCoord = consumerCoord;
            showTapp.Activate();
        }
        else
        {
            showTapp.Anchor = ShowTappMarker.type.ENTITY;
            showTapp.targetCoord = cableCoord;
            showTapp.Activate();
        }
    }

    void Step9()
    {
        hideTapp.Activate();
    }


    /// <summary>
    /// Wraps a plain method as an event so it can be put in DelayEvent.evt. Activate calls callback
    /// only when one is set.
    /// </summary>
    class Step1Event : EventBase
    {
        public System.Action callback;

        override public void Activate()
        {
            if (callback != null) callback();
        }
    }
}
