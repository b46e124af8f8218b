/*
 * Starts Google Analytics tracking and turns messenger events into level events. Each level load
 * stores the level and sends Start. Game over sends Complete with the stored level's name and the
 * score cast to int, so a level must have loaded first.
 */
using UnityEngine;
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Grids;
using Zalvivo.InputSystem;
using Zalvivo.Managers;

public class GoogleAnalyticsTracking {

	private Level currentLevel;

	public GoogleAnalyticsTracking() {
		SA.Analytics.Google.Manager.StartTracking();

		// Subscribe to messenger
		Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
		Messenger.AddListener<NGameOver>(OnGameOver);

	}

	#region Callbacks

	private void OnLevelLoaded(NLevelLoaded msg) {
		currentLevel = msg.level;

		SA.Analytics.Google.Manager.Client.SendEventHit(
			"Level",
			"Start",
			msg.level.levelName
			);
	}

	private void OnGameOver(NGameOver msg) {
		SA.Analytics.Google.Manager.Client.SendEventHit(
			"Level",
			"Complete",
			currentLevel.levelName,
			(int)msg.score
			);
	}

	#endregion
}
