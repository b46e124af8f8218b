/*
 * Guides the player to cable the first producer to the first consumer. Begin fixes both entities,
 * and each selection, deselection or circuit change reruns BehaviourTree. That method gathers
 * cables, the selection and the currency count, then hides the tap marker. It then walks a
 * priority list of cases, where the first match shows a marker on the map or on the UI element at
 * uiHierarchyPath, or shows nothing, and returns.
 */
using Zalvivo.Behaviours.Entities;
using Assets.Scripts.EventSystem.Events;
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial03 : TutorialBase
{
  // Variables
  IProducer producer;
  IConsumer consumer;

  // Events
  private ShowTappMarker tapIndicator = new ShowTappMarker();
  private ShowTappMarker uiTapIndicator = new ShowTappMarker() { Anchor = ShowTappMarker.type.GUI, uiHierarchyPath = "UI/ScreenSpace/CableInfoPanel/BtnDelete" };
  private HideTappMarker hideTapp = new HideTappMarker();
  private HideSwipeMarker hideSwipe = new HideSwipeMarker();

  protected override void Begin()
  {
    tapIndicator.Init(this.modules, null);
    uiTapIndicator.Init(this.modules,null);
    hideTapp.Init(this.modules, null);
    hideSwipe.Init(this.modules, null);

    var producerList = new List<IProducer>(5);
    var consumerList = new List<IConsumer>(5);
    modules.entities.GetEntities(ref producerList);
    // ToArray()[0] needs at least one producer in the scene; an empty list throws here, and the
    // same holds for consumers below.
    this.producer = producerList.ToArray()[0];
    modules.entities.GetEntities(ref consumerList);
    this.consumer = consumerList.ToArray()[0];
    
    Messenger.AddListener<NSelectedEntity>(OnSelectEntity);
    Messenger.AddListener<NDeselectedEntity>(OnDeselectEntity);
    Messenger.AddListener<NCircuitChanged>(OnCircuitChanged);
    
    BehaviourTree();
  }

  protected override void End()
  {
    Messenger.RemoveListener<NSelectedEntity>(OnSelectEntity);
    Messenger.RemoveListener<NDeselectedEntity>(OnDeselectEntity);
    Messenger.RemoveListener<NCircuitChanged>(OnCircuitChanged);
  }

  void OnSelectEntity(NSelectedEntity msg)
  {
    BehaviourTree();
  }

  void OnDeselectEntity(NDeselectedEntity msg)
  {
    BehaviourTree();
  }

  void OnCircuitChanged(NCircuitChanged msg)
  {
    BehaviourTree();
  }

  void BehaviourTree()
  {
    // Get list of cables
    IGameEntityBehaviour selected = Zalvivo.Managers.EntitySelector.CurrentlySelected;
    var cables = new List<CableBehaviour>();
    modules.entities.GetEntities(ref cables);

    // Statuses
    var isProducerConnectedToConsumers = producer != null && modules.circuitMonitor.GetCircuit(producer).consumers > 0;
    var isCableSelected = selected != null && EntityTypeHelper.GetBaseType(selected.Data.Type) == EntityType.CABLE;
    var hasCables = cables.Count > 0;
    var cableOrphan = this.GetCableOrphan(cables);
    var canAfford = CanAfford();

    IGameEntityBehaviour _connection = null;
    if(Zalvivo.Managers.EntityConstruction.HasConnectedIcon.Count > 0) {
      // Only the first entity in HasConnectedIcon is compared with the producer and the consumer
      // below.
      _connection = Zalvivo.Managers.EntityConstruction.HasConnectedIcon.ToArray()[0];
    }
    var hasConnectionAtProduction = false;
    if(isCableSelected && selected != null && _connection == producer) {
      hasConnectionAtProduction = true;
    }
    var hasConnectionAtConsumer = false;
    if(isCableSelected && selected != null && _connection == consumer) {
      hasConnectionAtConsumer = true;
    }

    // Always start by hiding indicator and assessing whether to show it
    hideTapp.Activate();

    // Is the production connected to any consumers?
    if(isProducerConnectedToConsumers) {
      // Once the producer feeds at least one consumer, nothing more is shown, as hideTapp has
      // already run.
      return;
    }

    // Is a cable selected & connected to the production?
    if(hasConnectionAtProduction) {
        tapIndicator.targetCoord = producer.Data.Coord;
        tapIndicator.Activate();
      return;
    }

    // Is cable selected & connected to the consumer?
    if(hasConnectionAtConsumer) {
        tapIndicator.targetCoord = consumer.Data.Coord;
      tapIndicator.Activate();
      return;
    }

    // If we cannot afford more power lines direct the player to the ui
    if(!canAfford && isCableSelected) {
      // With a cable selected and no tower currency left, the marker goes to the UI element
      // instead of the map.
      uiTapIndicator.Activate();
      return;
    }

    // The orphan cable is selected
    if(cableOrphan != null && selected == cableOrphan) {
      return;
    }

    // A cable is selected, but there is no orphan: direct the player to the ui
    if(cableOrphan == null && isCableSelected) {
      // A selected cable with no orphan anywhere means every cable has two or more connections, so
      // the UI marker is shown rather than falling through to the consumer.
      uiTapIndicator.Activate();
      return;
    }

    // There is an orphan
    if(hasCables && cableOrphan != null) {
      tapIndicator.targetCoord = cableOrphan.Data.Coord;
      tapIndicator.Activate();
      return;
    }

    // The consumer is selected
    if(selected == consumer) {
      tapIndicator.targetCoord = consumer.Data.Coord;
      // Adding 1 to y places the marker one cell off the consumer's own coordinate while it is
      // selected.
      tapIndicator.targetCoord.y += 1;
      tapIndicator.Activate();
      return;
    }

    // Otherwise point to the consumer
    tapIndicator.targetCoord = consumer.Data.Coord;
    tapIndicator.Activate();
  }

  /// <summary>
  /// Dispatches one query per tower size and sums the amount read after each dispatch; for
  /// instance, 0 small, 2 medium and 0 large towers give 2, so a cable counts as affordable.
  /// </summary>
  bool CanAfford() {
    int cables = 0;
    var qCurrency = new QCurrencyAvailable();
    qCurrency.type = CurrencyType.TRANSMISSION_TOWER_SMALL;
    Messenger.Dispatch(qCurrency);
    cables += qCurrency.amount;

    qCurrency.type = CurrencyType.TRANSMISSION_TOWER_MEDIUM;
    Messenger.Dispatch(qCurrency);
    cables += qCurrency.amount;

    qCurrency.type = CurrencyType.TRANSMISSION_TOWER_LARGE;
    Messenger.Dispatch(qCurrency);
    cables += qCurrency.amount;

    return cables > 0;
  }

  CableBehaviour GetCableOrphan(List<CableBehaviour> cables) {
    CableBehaviour res = null;
    foreach(CableBehaviour c in cables) {
      // Later matches overwrite res, so the last cable in list order with fewer than two
      // connections is returned: for cables with 2, 1 and 0 connections the third is chosen, and
      // null comes back when every cable has two or more.
      if(c.Data.ConnectionCount < 2) {
        res = c;
      }
    }
    return res;
  }
}
