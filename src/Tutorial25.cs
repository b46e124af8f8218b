/*
 * Tracks placed minus removed entities in linesBuilt and reruns BehaviourTree on those changes and
 * on selection, frequency and circuit messages. The first time the count exceeds 1 while HyperTime
 * runs, it grants one TRANSFORMER currency and shows a textbox at the transformer button.
 * didShowInfo keeps this from happening twice.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Events;
using Zalvivo.Sim;
using Zalvivo.Data;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Assets.Scripts.EventSystem.Events;

public class Tutorial25 : TutorialBase
{
    /// <summary>
    /// Counts every placed entity up and every removed entity down, whatever its type.
    /// </summary>
    int linesBuilt;
    bool didShowInfo;

    List<IProducer> producers = new List<IProducer>(5);
    List<IConsumer> consumers = new List<IConsumer>(5);
    TextboxEvent textboxEvent = new TextboxEvent();

    string testTutorialbox;
    string continueBtn;

    protected override void Begin()
    {
        SollaVik.Loc.Get(3006, (str) => { this.testTutorialbox = str; });
        SollaVik.Loc.Get(3001, (str) => { this.continueBtn = str; });

        producers.Clear();
        consumers.Clear();

        // producers[0] later becomes the textbox target coordinate.
        modules.entities.GetEntities<IProducer>(ref producers);
        modules.entities.GetEntities<IConsumer>(ref consumers);

        textboxEvent.Init(this.modules);

        SollaVik.Messenger.AddListener<NPlacedEntity>(PlacedEntity);
        SollaVik.Messenger.AddListener<NRemovedEntity>(RemovedEntity);
        // BehaviourTree takes the base Message type, so one method serves all four message types
        // and Begin can call it with no argument.
        SollaVik.Messenger.AddListener<NDeselectedEntity>(BehaviourTree);
        SollaVik.Messenger.AddListener<NSelectedEntity>(BehaviourTree);
        SollaVik.Messenger.AddListener<NHzUpdated>(BehaviourTree);
        SollaVik.Messenger.AddListener<NCircuitChanged>(BehaviourTree);
        

        BehaviourTree();
    }

    protected override void End()
    {
        SollaVik.Messenger.RemoveListener<NPlacedEntity>(PlacedEntity);
        SollaVik.Messenger.RemoveListener<NRemovedEntity>(RemovedEntity);
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(BehaviourTree);
        SollaVik.Messenger.RemoveListener<NSelectedEntity>(BehaviourTree);
        SollaVik.Messenger.RemoveListener<NHzUpdated>(BehaviourTree);
        SollaVik.Messenger.RemoveListener<NCircuitChanged>(BehaviourTree);
    }

    void PlacedEntity(SollaVik.Message msg = null)
    {
        linesBuilt++;
        BehaviourTree();
    }

    void RemovedEntity(SollaVik.Message msg = null)
    {
        linesBuilt--;
        BehaviourTree();
    }

    void BehaviourTree(SollaVik.Message msg = null)
    {
        // While HyperTime is paused, a count change waits for the next message before being
        // checked.
        if (SollaVik.HyperTime.paused) return;

        // Fires on the first run with a net count above 1. Two placements give 2 > 1, while place,
        // remove, place reaches only 1.
        if (linesBuilt > 1 && !didShowInfo)
        {
            didShowInfo = true;

            SollaVik.Messenger.Dispatch(new CUpdateCurrency() { type = CurrencyType.TRANSFORMER, amount = 1, mode = GenericStatus.ADD });

            textboxEvent.uiHierarchyPath = "UI/ScreenSpace/DefaultPanel/CableSize/LayoutElement/BtnTransformer";
            textboxEvent.Anchor = TextboxEvent.type.GUI;
            // Adds 0.05 on y to the existing offset, which happens once because didShowInfo blocks
            // repeats.
            textboxEvent.ScreenOffset += new Vector2(0f, 0.05f);
            textboxEvent.text = testTutorialbox;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = continueBtn;
            textboxEvent.targetCoord = producers[0].Data.Coord;
            textboxEvent.Activate();
        }
    }
}
