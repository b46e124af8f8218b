/*
 * Connects the game to the platform game service, pushes level scores to leaderboards and unlocks
 * star-based achievements, all driven by Messenger notifications. The constructor sets a static
 * instance that the static ReportScore and HideGamecenterIntegration read, so a manager must be
 * built before they run. Level load and unload notifications keep the static currentLevel, from
 * which leaderboard names are derived. A connection is attempted on setup or at the first game
 * over. On success the activation flag is saved, unsent scores in the save data are flushed, and
 * later game overs report directly. Achievements are checked on game over and on level unload, and
 * each is sent once.
 */
using System;
using System.Collections.Generic;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Helpers;
using Zalvivo.UI;
using Zalvivo.Utils;
using SollaVik;
using SA.Common.Pattern;
using UnityEngine;

namespace Zalvivo.Managers {
	public class HighScoreManager
	{
		/// <summary>
		/// Set by the constructor and read by the static members.
		/// </summary>
		static HighScoreManager instance;

		/// <summary>
		/// Set when a level loads and cleared when it unloads. While it is null, LeaderBoardName
		/// with no argument returns an empty string and the highscore command opens the list of all
		/// leaderboards.
		/// </summary>
		static Level currentLevel;
		/// <summary>
		/// Copy of currentLevel taken by ReportScore and read when the submission result arrives.
		/// </summary>
		static Level reportedLevel;
		SaveDataManager saveData;

		/// <summary>
		/// Set once a connection attempt starts and read only by HideGamecenterIntegration.
		/// </summary>
		bool didAskPermission;
		bool showAchievementsAfterInit = false;
		string gameCenterTitle;
		string gameCenterBody;
		string gameServicesTitle;
		string gameServicesBody;

		public static bool HideGamecenterIntegration {
			get {
				bool answer = (!instance.saveData.GetSettingBool ("GameCenterIsActivated") && instance.didAskPermission);

				answer = false; // ALWAYS FALSE

				return answer;
			}
		}

		/// <summary>
		/// Registers the message handlers and requests the four service prompt texts; the Loc
		/// callbacks fill the string fields whenever the texts arrive.
		/// </summary>
		public HighScoreManager (ModuleRefs modules) {
			instance = this;
			Messenger.AddListener<NLevelLoaded> (OnLevelLoaded);
			Messenger.AddListener<NLevelUnloading> (OnLevelUnloading);
			Messenger.AddListener<NGameOver> (OnGameOver);
			Messenger.AddListener<CShowHighscore> (OnShowHighscore);
			Messenger.AddListener<CShowAchievements> (OnShowAchievements);
			Messenger.AddListener<NSetupComplete> (OnSetupComplete);
			this.saveData = modules.saveData;
		
			Loc.Get (1016, (string str) => gameCenterTitle = str);
			Loc.Get (1017, (string str) => gameCenterBody = str);
			Loc.Get (1018, (string str) => gameServicesTitle = str);
			Loc.Get (1019, (string str) => gameServicesBody = str);
		}

		void OnSetupComplete (NSetupComplete msg) {
			// If the service was activated in an earlier session, it connects at once, without the
			// connect and disconnect handlers that AcitvateGameCenter subscribes. Otherwise only
			// the first setup marks the permission as asked and starts an attempt through Init;
			// later setups do nothing.
			bool isConnected = instance.saveData.GetSettingBool ("GameCenterIsActivated");

			if (isConnected) {
				Singleton<UM_GameServiceManager>.Instance.Connect ();
			} else if (!saveData.GetSettingBool ("AskedGameCenterPermissionFirstTime", false)) {
				saveData.SetUserSetting ("AskedGameCenterPermissionFirstTime","true");
				Init ();
			}
		}


		/// <summary>
		/// Starts a connection attempt unless one already exists.
		/// </summary>
		void Init () {
			if (HideGamecenterIntegration) return;
			if (Singleton<UM_GameServiceManager>.Instance.IsConnected) return;
			AcitvateGameCenter ();
		}

		void AcitvateGameCenter () {
			Debug.Log ("Activated game center");
			didAskPermission = true;
			// Each handler removes both subscriptions, so only the first outcome of an attempt is
			// handled and the next attempt subscribes afresh.
			UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
			UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
			Singleton<UM_GameServiceManager>.Instance.Connect ();
		}
			
		void OnPlayerDisconnected () {
			UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
			UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
			Handheld.StopActivityIndicator ();
		}

		void OnPlayerConnected () {
			UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
			UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
			// Saving the flag makes OnSetupComplete reconnect on later launches and lets the
			// highscore and achievement commands open their views.
			saveData.SetUserSetting ("GameCenterIsActivated","true");
			SubmitAllNewScores ();
			HideLoadingIndicator ();
		}

		/// <summary>
		/// Sends every saved score that has not been sent yet, skipping entries that have no last
		/// score. The best score goes first. The last score is sent only when it differs from the
		/// best, so best 120 and last 120 submit 120 once. Both parts are then marked and saved as
		/// submitted.
		/// </summary>
		void SubmitAllNewScores () {
			if (!Singleton<UM_GameServiceManager>.Instance.IsConnected) return;
			foreach (var levelScore in saveData.ScoreData) {
				if (levelScore.Value == null) continue;
				if (levelScore.Value.last == null) continue;
				LevelScoreData scoreData = levelScore.Value;
				if (!scoreData.best.isSubmitted) {
					SubmitScore (LeaderBoardName (levelScore.Key), scoreData.best.score);
					scoreData.best.isSubmitted = true;
				}
				if (!scoreData.last.isSubmitted) {
					if (scoreData.last.score != scoreData.best.score) SubmitScore (LeaderBoardName (levelScore.Key), Convert.ToInt64(scoreData.last.score));
					scoreData.last.isSubmitted = true;
				}
				saveData.SetScoresToSubmitted (levelScore.Key);
			}
		}

		/// <summary>
		/// The float score is floored before conversion, so 99.7 is submitted as 99. A leaderboard
		/// name that is not registered only logs a warning.
		/// </summary>
		void SubmitScore (string leaderboard, float score) {
			if (!Singleton<UM_GameServiceManager>.Instance.IsConnected) return;
			UM_Leaderboard lb = Singleton<UM_GameServiceManager>.Instance.GetLeaderboard (leaderboard);
			if (null != lb) {
				Singleton<UM_GameServiceManager>.Instance.SubmitScore (lb, Convert.ToInt64(Mathf.Floor (score)));
			} else {
				D.Warn ("No leaderboard is registered for " + leaderboard);
			}
		}

		void OnShowHighscore (CShowHighscore msg = null) {
			// Without an activated service the command only starts a connection attempt and shows
			// nothing.
			if (!saveData.GetSettingBool ("GameCenterIsActivated")) {
				Handheld.StopActivityIndicator ();
				Init ();
				return;
			}
			// Outside a level all leaderboards are shown; inside one, that level's board is shown.
			if (currentLevel == null) {
				D.Log ("Show global highscore");
				Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI ();
			} else {
				D.Log ("Show highscore for level " + LeaderBoardName ());
				Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI (LeaderBoardName ());
			}
		}

		void OnShowAchievements (CShowAchievements msg = null) {
			// As with the highscore command, no view opens without an activated service; only a
			// connection attempt is made.
			if (!saveData.GetSettingBool ("GameCenterIsActivated")) {
				Handheld.StopActivityIndicator ();
				showAchievementsAfterInit = true;
				Init ();
				return;
			}
			Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI ();
		}
			
		void ShowLoadingIndicator () {
			Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.DontShow);
			Handheld.StartActivityIndicator ();
		}

		/// <summary>
		/// Also detaches itself from the view-dismissed event, so it can serve as a one-shot
		/// handler of that event.
		/// </summary>
		void HideLoadingIndicator () {
			GameCenterManager.OnGameCenterViewDismissed -= HideLoadingIndicator;
			Handheld.StopActivityIndicator ();
		}

		/// <summary>
		/// Sends a score to the current level's leaderboard, and does nothing when there is no
		/// connection.
		/// </summary>
		public static void ReportScore (long score) {
			if (!Singleton<UM_GameServiceManager>.Instance.IsConnected) return;
			D.Log ("Is reporting score " + score + " for level " + LeaderBoardName ());
			// Subscribed at most once and removed in the callback, so each submission result is
			// handled once even when a report submits nothing. The level is kept for the result.
			reportedLevel = currentLevel;
			UM_GameServiceManager.ActionScoreSubmitted -= instance.OnScoreSubmitted;
			UM_GameServiceManager.ActionScoreSubmitted += instance.OnScoreSubmitted;
			instance.SubmitScore (LeaderBoardName (), score);
		}

		public void OnScoreSubmitted (UM_LeaderboardResult result) {
			// Removed first, so that this handler runs once per report.
			UM_GameServiceManager.ActionScoreSubmitted -= instance.OnScoreSubmitted;
			if (result.IsSucceeded) {
				// Uses the level kept at report time, since the level may be unloaded by the time
				// the result arrives.
				LevelScoreData ls = saveData.GetLevelScore (reportedLevel.levelName);
				// Only a successful result marks the last score as sent and saves it. A failed
				// result leaves the score for SubmitAllNewScores after a later connection.
				ls.last.isSubmitted = true;
				saveData.SetScoresToSubmitted (reportedLevel.levelName);
			}
		}

		void OnLevelLoaded (NLevelLoaded msg) {
			currentLevel = msg.level;
		}

		void OnLevelUnloading (NLevelUnloading msg) {
			// Cleared before the achievement check, which reads only save data.
			currentLevel = null;
			CheckAchievements ();
		}

		void OnGameOver (NGameOver msg) {
			// The first game over of a save asks for the service and returns without reporting the
			// score or checking achievements. Every later game over reports the score and then
			// checks achievements.
			if (!saveData.GetSettingBool ("AskedGameCenterPermissionFirstTime", false)) {
				saveData.SetUserSetting ("AskedGameCenterPermissionFirstTime","true");
				Init ();
				return;
			} else {
				ReportScore (Convert.ToInt64(msg.score));
			}
			CheckAchievements ();
		}

		void CheckAchievements () {
			if (!Singleton<UM_GameServiceManager>.Instance.IsConnected) return;

			Dictionary<string, LevelScoreData> scoreData = saveData.ScoreData;
			List<Level> levels = saveData.LevelList;
			// True once the number of levels with score entries reaches the number of levels in
			// the list.
			bool completedLevels3Stars = scoreData.Count >= levels.Count;
			bool completedAllLevels = true;
			// Collect acheivements and achievement progression
			int totalStars = 0;
			// Sums the best stars of every scored level. A best below three stars rules out the
			// three-star achievement, and so does a level count above the number of scored levels.
			foreach (var level in scoreData) {
				totalStars += level.Value.best.stars;
				if (level.Value.best.stars < 3) {
					completedAllLevels = false;
				}
			}
			if (!completedLevels3Stars) {
				completedAllLevels = false;
			}

			// Achievement ids g1 to gN follow the order of levelGroupCosts. With costs 10 and 25
			// and 12 stars in total, only g1 is given.
			for (int i = 1; i <= SaveDataManager.levelGroupCosts.Length; i ++) {
				// Total stars
				if (totalStars >= SaveDataManager.levelGroupCosts[i-1]) {
					GiveAchievement ("g" + (i));
				}
			}

			if (completedLevels3Stars) {
				GiveAchievement ("completed");
			}
			if (completedAllLevels) {
				GiveAchievement ("three_stars");
			}
		}

		void GiveAchievement (string id) {
			if (!Singleton<UM_GameServiceManager>.Instance.IsConnected) return;
			// A per-id setting records the unlock, so each achievement is sent once per save even
			// though the check runs on every game over and unload.
			string saveString = "GotAchievement-" + id;
			if (saveData.GetSettingBool (saveString)) return;
			Singleton<UM_GameServiceManager>.Instance.UnlockAchievement (id);
			saveData.SetUserSetting (saveString, "true");
		}

		/// <summary>
		/// Resolves a leaderboard id from the passed name, or from the current level's name when
		/// none is passed. The name goes through LevelHelper.GetName, and tornado becomes
		/// superstorm. With no name and no level it returns an empty string.
		/// </summary>
		static string LeaderBoardName (string passedName = "") {
			if (passedName == string.Empty && currentLevel == null) {
				return string.Empty;
			}
			string name;
			if (passedName != string.Empty) {
				name = passedName;
			} else {
				name = currentLevel.levelName;
			}
			name = LevelHelper.GetName (name);
			if (name == "tornado") {
				name = "superstorm";
			}
			return name;
		}
	}
}
