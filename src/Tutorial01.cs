/*
 * Runs a two-step tutorial on the producer at coord. Step one waits for that entity to be
 * selected, showing a tap marker only when its production lies outside minProd to maxProd. Step
 * two shows a swipe hint until production changes once. Deselecting any entity returns to step
 * one, and End drops every listener either step may have left.
 */
using UnityEngine;

using SollaVik;
using Zalvivo.Managers;
using Zalvivo.Interfaces;
using Assets.Scripts.EventSystem.Events;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Sim;

public class Tutorial01 : TutorialBase {
  // Variables
  private IGameEntityBehaviour producer;

  // Constants
  private Point coord = new Point(20,17);
  private float minProd = 36f;
  private float maxProd = 44f;

  // Events
  private ShowTappMarker showTapp;
  private ShowSwipeMarker showSwipe = new ShowSwipeMarker {uiHierarchyPath = "UI/ScreenSpace/PowerPlantInfoPanel/Adjuster/Scroll View/Viewport", Anchor = ShowSwipeMarker.type.GUI};
  private HideTappMarker hideTapp = new HideTappMarker();
  private HideSwipeMarker hideSwipe = new HideSwipeMarker();

  private bool didSwipe;

  protected override void Begin() {
    showTapp = new ShowTappMarker {targetCoord = coord};
    modules.entities.GetEntityAt(coord, out producer);

    showTapp.Init(modules, null);
    showSwipe.Init(modules, null);
    hideTapp.Init(modules, null);
    hideSwipe.Init(modules, null);

    Step1();
  }

  protected override void End() {
    // Remove Step1
    Messenger.RemoveListener<NSelectedEntity>(CheckStep1);

    // Remove Step2
    Messenger.RemoveListener<NDeselectedEntity>(CheckStep2);
    Messenger.RemoveListener<NProductionChanged>(ProdChanged);
  }

  void Step1() {
    hideSwipe.Activate();

    // Production 30 or 50 shows the tap marker; 40 lies in range, so no marker appears, but the
    // selection listener is still added.
    if (((IProducer)producer).Data.Production < minProd || ((IProducer)producer).Data.Production > maxProd) {
      showTapp.Activate();
    }

    Messenger.AddListener<NSelectedEntity>(CheckStep1);
  }

  void CheckStep1(NSelectedEntity msg) {
    if (msg.entity.Data.Coord == coord) {
      // Removing this listener first stops a later selection from entering Step2 again while step
      // two is active.
      Messenger.RemoveListener<NSelectedEntity>(CheckStep1);
      Step2();
    }
  }

  void Step2() {
    hideTapp.Activate();
    // didSwipe is never cleared, so after the first production change the swipe hint stays hidden
    // for the rest of the tutorial.
    if (! didSwipe) {
      showSwipe.Up = true;
      showSwipe.ssOffsett = new Vector2(0, -100);
      showSwipe.Activate();
    }
    Messenger.AddListener<NDeselectedEntity>(CheckStep2);
    Messenger.AddListener<NProductionChanged>(ProdChanged);
  }

  void CheckStep2(NDeselectedEntity msg) {
    Messenger.RemoveListener<NDeselectedEntity>(CheckStep2);
    Messenger.RemoveListener<NProductionChanged>(ProdChanged);
    Step1();
  }

  void ProdChanged(NProductionChanged msg) {
    didSwipe = true;
    hideSwipe.Activate();
  }
}
