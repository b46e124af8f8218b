/*
 * Opens the pause menu panel when the application regains focus or is paused, but only while
 * BackButtonManager reports the GAME state.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Data;
using SollaVik;
using Zalvivo.UI;
using DG.Tweening;

public class AppFocusManager: MonoBehaviour {

	void OnApplicationFocus(bool focusStatus) {
		if (focusStatus && BackButtonManager.state == BackButtonManager.State.GAME) {
			Messenger.Dispatch (new CShowPanel (null, UIPanelType.MENU_PAUSE));
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus && BackButtonManager.state == BackButtonManager.State.GAME) {
			Messenger.Dispatch (new CShowPanel (null, UIPanelType.MENU_PAUSE));
		}
	}
}
