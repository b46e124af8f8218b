/*
 * Points the player at a producer whose frequency is off target. Begin gathers all producers once,
 * and every selection, deselection or frequency update reruns BehaviourTree. That method first
 * hides the marker and shows it again only when no producer is selected.
 */
using UnityEngine;
using SollaVik;
using Zalvivo.Managers;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Assets.Scripts.EventSystem.Events;
using Zalvivo;
using Zalvivo.Data;

public class Tutorial02 : TutorialBase {
  private List<IProducer> producers = new List<IProducer>();

  private readonly ShowTappMarker tapIndicator = new ShowTappMarker();
  private readonly HideTappMarker hideTapp = new HideTappMarker();
  
  protected override void Begin() {
    tapIndicator.Init(this.modules, null);
    hideTapp.Init(this.modules, null);

    modules.entities.GetEntities(ref producers);

    Messenger.AddListener<NSelectedEntity>(OnSelectEntity);
    Messenger.AddListener<NDeselectedEntity>(OnDeselectEntity);
    Messenger.AddListener<NHzUpdated>(OnHzUpdated);

    BehaviourTree();
  }

  protected override void End() {
    Messenger.RemoveListener<NSelectedEntity>(OnSelectEntity);
    Messenger.RemoveListener<NDeselectedEntity>(OnDeselectEntity);
    Messenger.RemoveListener<NHzUpdated>(OnHzUpdated);

    producers.Clear();
  }

	void OnSelectEntity (NSelectedEntity msg) {
		BehaviourTree();
	}

	void OnDeselectEntity (NDeselectedEntity msg) {
		BehaviourTree();
	}

	void OnHzUpdated (NHzUpdated msg) {
		BehaviourTree();
	}

  void BehaviourTree() {
    IGameEntityBehaviour selected = EntitySelector.CurrentlySelected;
    var isProducerSelected = (selected != null && EntityTypeHelper.GetBaseType(selected.Data.Type) == EntityType.PRODUCER);

    // Always start by hiding the indicator and assessing whether to show it
    hideTapp.Activate();

    // With a producer selected nothing is shown, since hideTapp has already run.
    if(isProducerSelected) {
      return;
    }
    
    foreach(IProducer p in producers) {
      // Only the first producer in list order outside 49.8 to 50.2 Hz gets the marker; for
      // example, 49.7 is marked and 50.1 is passed over.
      if(p.Hz < 49.8 || p.Hz > 50.2) {
        tapIndicator.targetCoord = p.Data.Coord;
        tapIndicator.Anchor = ShowTappMarker.type.ENTITY;
        tapIndicator.Activate();
        return;
      }
    }
  }
}
