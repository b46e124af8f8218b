/*
 * Builds the mobile ads wrapper, and a coroutine polls Unity Ads every 0.1 seconds until it is
 * initialized, then calls onReady.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Advertisements;

public static class Ads {
	public static IAds Init(IAdsHandler handler) {
		return new AdsMobile(handler);
	}

	public static IEnumerator AdsInitChecker(Action onReady) {
		do {
			yield return new WaitForSeconds(0.1f);
		} while(!Advertisement.isInitialized);		
		onReady();
	}
}
