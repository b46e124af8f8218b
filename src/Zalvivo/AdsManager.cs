/*
 * Decides whether to play an ad before forwarding the message carried by each CShowAd request, and
 * forwards that message either at once or from the ad callbacks. The country code comes from
 * PlayerPrefs or, on first launch, from a Geolocation query. The code "NO" or a failed query turns
 * ads off. Otherwise Init assigns a persisted random placement group, which sets how often ads
 * play and is reported to analytics.
 */
using UnityEngine;
using SollaVik;
using Zalvivo.UI;
using SA.Analytics.Google;

namespace Zalvivo {
	public class AdsManager : IAdsHandler {
		string[] placementIDs = { "group1", "group2", "group3" };
		/// <summary>
		/// Matched to placementIDs by index: group index 1 allows an ad on every second eligible
		/// request.
		/// </summary>
		int[] intervals = { 1, 2, 3 };
		const string queryURL = "http://geo.example/ip.php";
		const string prefGroupKey = "SB_AD_GROUP";
		const string prefCountryKey = "SB_COUNTRY";
		const float minWaitTime = 60;
		const int numAdFreeLevels = 2;

		IAds ads;
		int curGroup;
		int counter;
		float playTime;
		Message nextMessage;
		string groupName;

		public AdsManager(Geolocation geolocation) {
			counter = 0;
			// Negative infinity lets the first eligible request pass the minWaitTime check.
			playTime = -Mathf.Infinity;
			Messenger.AddListener<CShowAd> (OnShowAd);

			if(PlayerPrefs.HasKey(prefCountryKey)) {
				if(IsNorwegian(PlayerPrefs.GetString(prefCountryKey))){
					groupName = "norway";
				} else {
					Init();
				}
			} else {
				geolocation
					.SetURL(Debug.isDebugBuild ? queryURL + "?dev" : queryURL)
					.QueryGeoData (
						() => OnGeoError(),
						(geoData) => OnGeoSuccess(geoData)
					);
			}
		}

		private void OnGeoError() {
			// Default to no ads if the localization fails
			PlayerPrefs.SetString(prefCountryKey, "NO");
			groupName = "norway";
		}

		private void OnGeoSuccess(GeoData geoData) {
			PlayerPrefs.SetString(prefCountryKey, geoData.countryCode);

			if(geoData.countryCode == "NO") {
				groupName = "norway";
			} else {
				Init();
			}
		}

		private void Init(){
			// Initialize the different advert platforms
			curGroup = GetGroup(prefGroupKey);
			if(curGroup < 0) {
				// On the first run a random group is picked and persisted, so a player keeps the
				// same group across launches.
				curGroup = SetGroup(prefGroupKey, placementIDs.Length);
			}

			groupName = placementIDs[curGroup];
			Manager.Client.SetCustomDimension(0, groupName);
			Manager.Client.SetCustomDimension(1, groupName);

			Manager.Client.SendEventHit ("Adverting Group", "Group", groupName, -1, false);
			ads = Ads.Init(this);
		}

		private void OnShowAd(CShowAd msg) {
			nextMessage = msg.nextMessage;
			if(!PlayerPrefs.HasKey(prefCountryKey) || IsNorwegian(PlayerPrefs.GetString(prefCountryKey))) {
				// No ads in Norway or if they don't want to tell us where they are from!
				DispatchNextMsg();
				return;
			}

			// No ads the first two levels
			if(counter < numAdFreeLevels) {
				counter++;
				DispatchNextMsg();
				return;
			}

			// No ad everytime. At least x min before each add!
			if(Time.time - playTime < minWaitTime) {
				DispatchNextMsg();
				return;
			}

			// "Should" it be an ad?
			int delta = counter - numAdFreeLevels;
			if(delta%intervals[curGroup] == 0) {
				Debug.Log("ads" + ads);
				if(ads.Play(groupName)) {
					playTime = Time.time;
					counter++;
					// No dispatch here: OnAdFinished, OnAdSkipped or OnAdFailed forwards
					// nextMessage when the ad ends.
					return;
				}
			}

			counter++;
			DispatchNextMsg();
		}

		public void OnAdFinished() {
			DispatchNextMsg();
			Manager.Client.SendEventHit ("Ad", "Play", groupName, -1, false);
		}

		public void OnAdSkipped() {
			// Whole seconds since the ad started, sent as the event value.
			int duration = (int)(Time.time-playTime);
			Manager.Client.SendEventHit ("Ad", "Skipped", groupName, duration, false);
			DispatchNextMsg();
		}

		public void OnAdFailed() {
			Manager.Client.SendEventHit ("Ad", "Failed", groupName, -1, false);
			DispatchNextMsg();
		}

		private int GetGroup(string key) {
			// -1 marks that no group has been stored yet.
			return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : -1;
		}

		private int SetGroup(string key, int max) {
			int rand = Random.Range(0, max);
			PlayerPrefs.SetInt (key, rand);
			return rand;
		}

		private bool IsNorwegian(string code) {
			return code == "NO";
		}

		private void DispatchNextMsg() {
			if(nextMessage != null) {
				Messenger.Dispatch(nextMessage);
			} else {
				Debug.LogError("No next message");
			}
		}
	}
}
