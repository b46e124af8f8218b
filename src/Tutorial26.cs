/*
 * Tutorial step that counts placed entities minus removed ones and, once the count reaches two,
 * shows a single textbox with a continue button, placed against the cable-size transformer button.
 * Begin runs after the level loads. It fetches the localized texts, gathers the level's producers
 * and consumers, and subscribes. Every relevant message then reruns BehaviourTree, which does
 * nothing while HyperTime is paused.
 */
using System.Collections.Generic;
using Assets.Scripts.EventSystem.Events;
using Zalvivo;
using Zalvivo.Events;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using UnityEngine;
using SollaVik;

public class Tutorial26 : TutorialBase {
    /// <summary>
    /// Counts every NPlacedEntity minus every NRemovedEntity, whatever the entity type.
    /// </summary>
    int linesBuilt = 0;

    List<IProducer> producers = new List<IProducer>(5);
    List<IConsumer> consumers = new List<IConsumer>(5);

    bool didShowInfo = false;
    TextboxEvent textboxEvent = new TextboxEvent();

    //texts
    string testTutorialbox;
    string continueBtn;

    protected override void Begin()
    {
        Loc.Get(3007, str => testTutorialbox = str);
        Loc.Get(3001, str => continueBtn = str);

        // The lists are cleared first so a repeat Begin does not append to their old contents.
        producers.Clear();
        consumers.Clear();
        modules.entities.GetEntities(ref producers);
        modules.entities.GetEntities(ref consumers);

        textboxEvent.Init(modules);

        Messenger.AddListener<NPlacedEntity>(PlacedEntity);
        Messenger.AddListener<NRemovedEntity>(RemovedEntity);
        Messenger.AddListener<NDeselectedEntity>(BehaviourTree);
        Messenger.AddListener<NSelectedEntity>(BehaviourTree);
        // These messages change no counter; they only give BehaviourTree another chance to fire,
        // for example after a pause ends.
        Messenger.AddListener<NHzUpdated>(BehaviourTree);
        Messenger.AddListener<NCircuitChanged>(BehaviourTree);

        BehaviourTree();
    }

    protected override void End()
    {
        Messenger.RemoveListener<NPlacedEntity>(PlacedEntity);
        Messenger.RemoveListener<NRemovedEntity>(RemovedEntity);
        Messenger.RemoveListener<NDeselectedEntity>(BehaviourTree);
        Messenger.RemoveListener<NSelectedEntity>(BehaviourTree);
        Messenger.RemoveListener<NHzUpdated>(BehaviourTree);
        Messenger.RemoveListener<NCircuitChanged>(BehaviourTree);
    }

    void PlacedEntity(Message msg = null)
    {
        linesBuilt++;
        BehaviourTree();
    }

    void RemovedEntity(Message msg = null)
    {
        linesBuilt--;
        BehaviourTree();
    }

    void BehaviourTree(Message msg = null)
    {
        if (HyperTime.paused)
            return;

        // Example: three placements and one removal give 2, so the box shows; didShowInfo limits
        // it to once per component.
        if (linesBuilt >= 2 && !didShowInfo)
        {
            didShowInfo = true;
            textboxEvent.uiHierarchyPath = "UI/ScreenSpace/DefaultPanel/CableSize/LayoutElement/BtnTransformer";
            textboxEvent.Anchor = TextboxEvent.type.GUI;
            // Adds to the current offset rather than replacing it, nudging the box up by 0.05.
            textboxEvent.ScreenOffset += new Vector2(0f, 0.05f);
            textboxEvent.text = testTutorialbox;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = continueBtn;
            textboxEvent.targetCoord = producers[0].Data.Coord;
            textboxEvent.Activate();
        }
    }
}
