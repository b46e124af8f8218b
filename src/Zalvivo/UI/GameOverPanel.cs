/*
 * Game-over screen. On NGameOver it records the run's time, score and stars in the save data for
 * the current level, then fills the level, score, best-score and time labels and the three star
 * image pairs, and dispatches a command to show itself. The module references it reads come from
 * an earlier NSetupComplete, and the best-score text template comes from Loc string 1010. Retry
 * and Next reuse one CLoadLevel command and change only its type before dispatching it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Text;

using Zalvivo.Data;
using SollaVik;
using Zalvivo.Helpers;

namespace Zalvivo.UI {
	public class GameOverPanel : UIPanel {
		public Text labelLevel;
		public Text labelScore;
		public Text labelBestScore;
		public Text labelTime;

		public Image oneStarEnabled;
		public Image oneStarDisabled;
		public Image twoStarEnabled;
		public Image twoStarDisabled;
		public Image threeStarEnabled;
		public Image threeStarDisabled;
		public MenuButtons menuButtons;

		private CLoadLevel loadLevel;
		private CShowPanel showPanel;

		public ModuleRefs modules;

		private string[] bestScore;
		private StringBuilder strBuilder;

		void Start() {
			loadLevel = new CLoadLevel(string.Empty);
			showPanel = new CShowPanel(null, UIPanelType.GAME_OVER);

			Messenger.AddListener<NGameOver>(OnGameOver);
			Messenger.AddListener<NSetupComplete>(OnSetupComplete);

			menuButtons.Menu.gameObject.SetActive(true);
			menuButtons.Retry.gameObject.SetActive(true);
			if(!Managers.HighScoreManager.HideGamecenterIntegration) {
				menuButtons.Highscore.gameObject.SetActive(true);
			}
			menuButtons.Next.gameObject.SetActive(true);
			MenuButtons.SetOnClick(menuButtons.Retry, OnClickRetry);
			MenuButtons.SetOnClick(menuButtons.Next, OnClickNext);

			strBuilder = new StringBuilder();

			// The template is split on spaces so GetBestScore can replace [SCORE] in each word
			// separately.
			Loc.Get(1010, str => {
				bestScore = str.Split(' ');
			});
		}

		/// <summary>
		/// Rebuilds the template word by word with the score substituted, leaving a trailing space;
		/// relies on the Loc callback in Start having set bestScore.
		/// </summary>
		string GetBestScore(StringBuilder sb, string score) {
			sb.Remove(0, sb.Length);
			for(int i = 0; i < bestScore.Length; i++) {
				sb.Append(bestScore[i].Replace("[SCORE]", score));
				sb.Append(' ');
			}
			return sb.ToString();
		}

		string GetLevelName(StringBuilder sb, Level level) {
			sb.Remove(0, sb.Length);
			sb.Append(LevelHelper.GetWorld(level.levelName));
			sb.Append(" - ");
			sb.Append(LevelHelper.GetNumber(level.levelName));
			sb.Append(" : ");
			sb.Append(level.levelData.levelName);
			return sb.ToString();
		}

		string FormatScore(float score) {
			// Rounds, then formats with a literal space as thousands separator, e.g. 1234.6
			// becomes "1 235".
			return Mathf.Round(score).ToString("### ##0");
		}

		void OnSetupComplete(NSetupComplete msg) {
			modules = msg.modules;
		}

		void OnGameOver(NGameOver msg) {
			BackButtonManager.state = BackButtonManager.State.END;

			string levelName = modules.level.CurrentLevel.levelName;
			// Stays -1 when the level name is empty and no score is saved, so the best-score label
			// then shows -1.
			float bestAccScore = -1;
			if (!string.IsNullOrEmpty(levelName)) {
				// The best score shown comes from the returned data, so it may belong to an
				// earlier run rather than this one.
				var updatedData = modules.saveData.UpdateScoreData(levelName, new ScoreData() {time = msg.time, score = msg.score, stars = msg.stars});
				bestAccScore = updatedData.best.score;
			}

			labelLevel.text = GetLevelName(strBuilder, modules.level.CurrentLevel);
			labelScore.text = FormatScore(msg.score);
			labelBestScore.text = GetBestScore(strBuilder, FormatScore(bestAccScore));

			// The first star is lit on every game over, whatever msg.stars is; two stars need
			// stars > 1 and three need stars > 2.
			oneStarEnabled.enabled = true;
			oneStarDisabled.enabled = false;

			// E.g. msg.time 125 gives minutes "02" and seconds "05", shown as 02:05.
			string minutes = Mathf.Floor(msg.time / 60).ToString ("00");
			string seconds = (msg.time % 60).ToString ("00");
			labelTime.text = minutes + ":" + seconds;

			if (msg.stars > 1) {
				twoStarEnabled.enabled = true;
				twoStarDisabled.enabled = false;
			} else {
				twoStarEnabled.enabled = false;
				twoStarDisabled.enabled = true;
			}

			if (msg.stars > 2) {
				threeStarEnabled.enabled = true;
				threeStarDisabled.enabled = false;
			} else {
				threeStarEnabled.enabled = false;
				threeStarDisabled.enabled = true;
			}

			Messenger.Dispatch(showPanel);
		}

		void OnClickRetry() {
			loadLevel.type = GenericStatus.CURRENT;
			Messenger.Dispatch(loadLevel);
		}

		void OnClickNext() {
			loadLevel.type = GenericStatus.NEXT;
			Messenger.Dispatch(loadLevel);
		}
	}
}
