/*
 * Shows the panel when a level starts loading and hides it on unload, ignoring other Hide calls.
 */
using Zalvivo.UI;
using UnityEngine;

public class TutorialPanel : UIPanel
{

  private void Awake()
  {
    SollaVik.Messenger.AddListener<Zalvivo.NLevelUnloading>(
      (msg) => { base.Hide(); }
    );
    SollaVik.Messenger.AddListener<Zalvivo.NLevelLoading>(
      (msg) => { Show(); }
    );
    base.Hide();
  }

  public override void Hide()
  {
  }
}
