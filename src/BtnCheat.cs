/*
 * In debug builds, this button saves a three-star score for the loaded level and opens the
 * game-over panel. Other builds hide its GameObject. It takes the save data from setup completion
 * and the level from each level-loaded message, so both must arrive before a click.
 */
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using Zalvivo;
using Zalvivo.Managers;
using Zalvivo.Data;

	[RequireComponent(typeof(Button))]
	public class BtnCheat : MonoBehaviour {

		SaveDataManager saveData;
		Level level;

		void Start() {
			var testscore = false;

			if(Debug.isDebugBuild || testscore) {
				Messenger.AddListener<NSetupComplete>(OnSetupComplete);
				Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
				GetComponent<Button>().onClick.AddListener(OnClick);
			} else {
				gameObject.SetActive(false);
			}

		}

		#region Callbacks
		private void OnLevelLoaded(NLevelLoaded msg) {
			level = msg.level;
		}

		private void OnSetupComplete(NSetupComplete setup) {
			this.saveData = setup.modules.saveData;
		}
		#endregion
		
		private void OnClick() {
			saveData.UpdateScoreData(level.levelName, new ScoreData() {time=1f,score=100f,stars=3} );
		
			Messenger.Dispatch(new CShowPanel(null, Zalvivo.UI.UIPanelType.GAME_OVER));
		}

	}
