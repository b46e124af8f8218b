using System;

using Facebook.Unity;

using UnityEngine;
 
/// <summary>
/// Creating an instance initialises the Facebook SDK on first use, or logs an app activation if it
/// is already initialised.
/// </summary>
public class FacebookBalanse {

	public FacebookBalanse() {
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity, null);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	private void InitCallback () {
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity (bool isGameShown) {
	}

	/// <summary>
	/// The second assignment overrides the first, so the Play Store link is the one always shared.
	/// </summary>
	public static void ShareGame() {
		var store = "http://appstore.com/balansefremtidenerelektrisk";
		store = "https://play.google.com/store/apps/details?id=com.example.balanse";

		FacebookDelegate<IShareResult> shareCallback = ShareCallback;
 
		FB.ShareLink(
				new System.Uri(store),
				string.Empty,
				string.Empty,
				null,
				shareCallback
				);
	}
		
	private static void ShareCallback (IShareResult result) {
		// A cancelled share is logged as an error even though Error may be empty.
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) {
			Debug.Log("ShareLink Error: "+result.Error);
		} else if (!String.IsNullOrEmpty(result.PostId)) {
			Debug.Log(result.PostId);
			// Print post identifier of the shared content
			SA.Analytics.Google.Manager.Client.SendSocialHit("Share", "Facebook", "Game link");
		} else {
			// Share succeeded without postID
			SA.Analytics.Google.Manager.Client.SendSocialHit("Share", "Facebook", "Game link");
			Debug.Log("ShareLink success!");
		}
	}
}
