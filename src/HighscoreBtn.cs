/*
 * Dispatches one reusable show-highscore command on each click, and deactivates its own GameObject
 * on enable whenever HighScoreManager.HideGamecenterIntegration is set.
 */
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using Zalvivo;
using Zalvivo.Managers;


public class HighscoreBtn : MonoBehaviour {
	private CShowHighscore showHighscore;
	void Start() {
		showHighscore = new CShowHighscore();
		GetComponent<Button>().onClick.AddListener(OnClick);
	}

	void OnEnable() {
		if(HighScoreManager.HideGamecenterIntegration) {
			gameObject.SetActive(false);
		}
	}

	void OnClick() {
		Messenger.Dispatch(showHighscore);
	}
}
