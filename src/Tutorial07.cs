/*
 * Watches the running simulation and, through BehaviourTree, pauses HyperTime to show one of two
 * textboxes. Closing an event card records whether every circuit holding a consumer has a
 * producer. A rising cable tension sets isOverloading. BehaviourTree reruns on selection, tension,
 * circuit and card messages, but does nothing while HyperTime is paused. The CAdvanceTutorial
 * message starts HyperTime again, so at most one textbox is shown per pause.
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

/// <summary>
/// This class is at the moment custom made for each scenario. 
/// </summary>

public class Tutorial07 : TutorialBase
{
    /// <summary>
    /// isOverloading is set by a rising cable tension and cleared on card close or after its
    /// textbox. The two redundancy flags are set on card close and both cleared once a textbox is
    /// shown.
    /// </summary>
    bool isOverloading;
    bool didBuildRedundancy;
    bool didNotBuildRedundancy;

    /// <summary>
    /// Textbox targets: the entity from the latest breakdown and the cable from the latest tension
    /// update.
    /// </summary>
    IGameEntityBehaviour lastBrokenEntity;
    IGameEntityBehaviour lastOverloaded;

    string redundancyBtn;
    string redundancyText;
    string notRedundancyText;

    /// <summary>
    /// Filled once in Begin, so entities built later are not in these lists.
    /// </summary>
    List<IProducer> producers = new List<IProducer>(5);
    List<IConsumer> consumers = new List<IConsumer>(5);

    ShowTappMarker tapIndicator = new ShowTappMarker();
    HideTappMarker hideTapp     = new HideTappMarker();
    TextboxEvent textboxEvent   = new TextboxEvent();

    /// <summary>
    /// Holds each distinct circuit containing a consumer, rebuilt on every circuit change.
    /// </summary>
    List<CircuitData> consumerCircuits = new List<CircuitData>();

    protected override void Begin()
    {
        SollaVik.Loc.Get(3001, (str) => { this.redundancyBtn = str; });
        SollaVik.Loc.Get(3004, (str) => { this.redundancyText = str; });
        SollaVik.Loc.Get(3005, (str) => { this.notRedundancyText = str; });

        tapIndicator.Init(this.modules);
        hideTapp.Init(this.modules);
        textboxEvent.Init(this.modules);

        producers.Clear();
        consumers.Clear();
        consumerCircuits.Clear();

        lastOverloaded = null;
        lastBrokenEntity = null;

        modules.entities.GetEntities<IProducer>(ref producers);
        modules.entities.GetEntities<IConsumer>(ref consumers);

        // Builds consumerCircuits before the listeners are added, so the first BehaviourTree run
        // sees current circuits.
        OnCircuitChanged();

        SollaVik.Messenger.AddListener<NSelectedEntity>(OnSelectEntity);
        SollaVik.Messenger.AddListener<NDeselectedEntity>(OnDeselectEntity);
        SollaVik.Messenger.AddListener<NHzUpdated>(OnHzUpdated);
        SollaVik.Messenger.AddListener<NTensionUpdated>(OnTensionUpdated);
        SollaVik.Messenger.AddListener<NCircuitChanged>(OnCircuitChanged);
        SollaVik.Messenger.AddListener<NEventCardClosed>(OnEventCardClose);
        SollaVik.Messenger.AddListener<CAdvanceTutorial>(OnAdvanceTutorial);
        SollaVik.Messenger.AddListener<NBreakDownEntity>(OnBreakdownEntity);

        BehaviourTree();
    }

    protected override void End()
    {
        SollaVik.Messenger.RemoveListener<NSelectedEntity>(OnSelectEntity);
        SollaVik.Messenger.RemoveListener<NDeselectedEntity>(OnDeselectEntity);
        SollaVik.Messenger.RemoveListener<NHzUpdated>(OnHzUpdated);
        SollaVik.Messenger.RemoveListener<NTensionUpdated>(OnTensionUpdated);
        SollaVik.Messenger.RemoveListener<NCircuitChanged>(OnCircuitChanged);
        SollaVik.Messenger.RemoveListener<NEventCardClosed>(OnEventCardClose);
        SollaVik.Messenger.RemoveListener<CAdvanceTutorial>(OnAdvanceTutorial);
        SollaVik.Messenger.RemoveListener<NBreakDownEntity>(OnBreakdownEntity);
    }

    void OnTensionUpdated(NTensionUpdated msg)
    {
        // Only cables count, and tension updates from other entity types are ignored.
        if (EntityTypeHelper.GetBaseType(msg.entity.Data.Type) != EntityType.CABLE) return;

        // Updated for every cable update, even while isOverloading is already true.
        lastOverloaded = msg.entity;

        // skip if already set to true
        if (isOverloading) return;

        // True only if tension rose, for example from 0.8 to 1.1. A fall leaves it false, and the
        // tree still reruns.
        isOverloading = (msg.newvalue > msg.oldvalue);
        BehaviourTree();
    }

    void OnSelectEntity(NSelectedEntity msg)
    {
        BehaviourTree();
    }

    void OnDeselectEntity(NDeselectedEntity msg)
    {
        BehaviourTree();
    }

    void OnHzUpdated(NHzUpdated msg)
    {
    }

    void OnAdvanceTutorial(CAdvanceTutorial msg)
    {
        SollaVik.HyperTime.Start();
    }

    void OnBreakdownEntity(NBreakDownEntity msg)
    {
        lastBrokenEntity = msg.entity;
    }

    /// <summary>
    /// Returns false if any circuit has a producers value of 0, and returns true for an empty list.
    /// </summary>
    bool AllConsumersConnected()
    {
        foreach (CircuitData c in consumerCircuits)
        {
            if (c.producers == 0) return false;
        }

        return true;
    }

    void OnEventCardClose(NEventCardClosed msg)
    {
        // A consumer circuit without producers sets didNotBuildRedundancy, and otherwise
        // didBuildRedundancy is set.
        if (!AllConsumersConnected())
        {
            didNotBuildRedundancy = true;
            didBuildRedundancy = false;
        }
        else
        {
            didNotBuildRedundancy = false;
            didBuildRedundancy = true;
        }

        isOverloading = false;
        BehaviourTree();
    }

    /// <summary>
    /// The null default lets Begin call this without a message.
    /// </summary>
    void OnCircuitChanged(NCircuitChanged msg = null)
    {
        consumerCircuits.Clear();
        foreach (IConsumer c in consumers)
        {
            CircuitData circuit = modules.circuitMonitor.GetCircuit(c);
            // Contains keeps a circuit shared by several consumers in the list only once.
            if (!consumerCircuits.Contains(circuit)) consumerCircuits.Add(circuit);
        }

        BehaviourTree();
    }

    void BehaviourTree()
    {
        // While paused nothing runs, so flags set meanwhile wait for the first message after time
        // restarts.
        if (SollaVik.HyperTime.paused) return;

        // Any tap marker is hidden on every run that gets past the pause check.
        hideTapp.Activate();

        // Checked first, so a consumer circuit without producers takes priority over an overload.
        // Pausing blocks further runs until CAdvanceTutorial, and clearing the flags shows this
        // text once per card close.
        if (didNotBuildRedundancy)
        {
            SollaVik.HyperTime.Pause();

            textboxEvent.Anchor = TextboxEvent.type.ENTITY;
            textboxEvent.text = redundancyText;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = redundancyBtn;
            textboxEvent.targetCoord = lastBrokenEntity.Data.Coord;
            textboxEvent.Activate();

            didNotBuildRedundancy = false;
            didBuildRedundancy = false;

            return;
        }

        // Requires that all consumer circuits had producers at card close and that a cable tension
        // has risen since. The textbox is anchored on that cable.
        if (didBuildRedundancy && isOverloading)
        {
            SollaVik.HyperTime.Pause();

            textboxEvent.Anchor = TextboxEvent.type.ENTITY;
            textboxEvent.text = notRedundancyText;
            textboxEvent.showButton = true;
            textboxEvent.buttonLabel = redundancyBtn;
            textboxEvent.targetCoord = lastOverloaded.Data.Coord;
            textboxEvent.Activate();

            isOverloading = false;
            didNotBuildRedundancy = false;
            didBuildRedundancy = false;

            return;
        }


    }
}
