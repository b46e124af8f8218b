/*
 * Builds an unload-level command and a show-menu command once in Start, then dispatches both,
 * unload first, on each click of the attached Button.
 */
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using Zalvivo;
using Zalvivo.UI;

public class GotoMenuBtn : MonoBehaviour {
	private CUnloadLevel unloadLevel; 
	private CShowPanel showPanel;
	void Start() {
		unloadLevel = new CUnloadLevel();
		showPanel = new CShowPanel(null, UIPanelType.MENU);
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	void OnClick() {
		Messenger.Dispatch(unloadLevel);
		Messenger.Dispatch(showPanel);
	}
}
