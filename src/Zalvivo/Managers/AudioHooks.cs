/*
 * Turns game and UI notifications from the Messenger into Fabric audio: handlers play or stop
 * sounds through AudioManager and set Fabric event parameters. Many handlers return early unless
 * isInLevel is set; level load sets it and level unload clears it. Cables with a tension loop are
 * tracked in tensionedCables, so each loop is started once and stopped once. The pause panel,
 * level unload and level load share fade, SFXVolume and AmbVolume. Every bus fade runs through the
 * Transition coroutine on the CoroutineHelper singleton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SollaVik;
using Zalvivo.Data;
using Zalvivo.UI;

namespace Zalvivo.Managers {

	public class AudioHooks {
		/// <summary>
		/// Last continuous adjuster value in hundredths, so repeated events at the same step stay
		/// silent.
		/// </summary>
		int lastPowerValue;
		/// <summary>
		/// Last binary adjuster state; it starts false, so a first off event plays nothing.
		/// </summary>
		bool lastPowerValueBool;
		/// <summary>
		/// Only ever set true, so the ambience loops start on the first level load alone.
		/// </summary>
		bool ambIsPlaying;
		public bool isInLevel;
		/// <summary>
		/// Saved bus volumes that Transition multiplies by fade; LevelsVolume holds the levels bus
		/// volume from the last unload.
		/// </summary>
		public float SFXVolume = 1.0f;
		public float AmbVolume = 1.0f;
		public float LevelsVolume = 1.0f;
		/// <summary>
		/// Share of the saved SFX and ambience volumes the buses play at: 1 is full, 0 is muted.
		/// </summary>
		float fade = 1f;
		/// <summary>
		/// Objects whose tension loop is playing; membership keeps each PlaySound paired with one
		/// StopSound.
		/// </summary>
		List<GameObject> tensionedCables = new List<GameObject>(10);

		/// <summary>
		/// isInLevel stays false until the first NLevelLoaded, so the in-level handlers are silent
		/// before that.
		/// </summary>
		public AudioHooks () {
			
			Messenger.AddListener<NPointerDown> (OnPointerDown);
			Messenger.AddListener<NPointerUp> (OnPointerUp);
			Messenger.AddListener<NPointerClick> (OnPointerClick);
			Messenger.AddListener<NGUIButtonClick> (OnGUIButtonClick);
			Messenger.AddListener<NPlacedEntity> (OnPlacedEntity);
			Messenger.AddListener<NRemovedEntity> (OnRemovedEntity);
			Messenger.AddListener<NEntityConnected>(OnConnectEntity);
			Messenger.AddListener<NEntityDisconnected>(OnDisconnectEntity);
			Messenger.AddListener<NEntityConnectedToCircuit> (OnConnectEntityToCircuit);
			Messenger.AddListener<NEntityDisconnectedFromCircuit> (OnDisconnectEntityFromCircuit);
			Messenger.AddListener<NTurnOnOffEntity> (OnPowerOnOffEntity);
			Messenger.AddListener<NBreakDownEntity>(OnBreakDownEntity);
			Messenger.AddListener<NOverloadedEntity>(OnOverloadedEntity);
			Messenger.AddListener<NTensionUpdated>(OnTensionUpdated);
			Messenger.AddListener<CSelectEntity> (OnSelectEntity);
			Messenger.AddListener<NProductionChanged>(OnProductionChanged); 
			Messenger.AddListener<NConsumerHappynessChanged>(OnConsumerHappynessChanged); 
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NLevelBeforeUnloading>(OnLevelUnload);
			Messenger.AddListener<NNotificationAppear> (OnEntityNotificationAppear);
			Messenger.AddListener<NNotificationDisappear> (OnEntityNotificationDisappear);
			Messenger.AddListener<NNotificationOpen> (OnEntityNotificationOpen);
			Messenger.AddListener<NNotificationClose> (OnEntityNotificationClose);
			Messenger.AddListener<CShowTextBox> (OnTutorialTextboxShow);
			Messenger.AddListener<NHouseWindowUpdated> (OnHouseWindowUpdated);
			Messenger.AddListener<NValueAdjusterChanged>(OnAdjusterChangeValue);
			Messenger.AddListener<NHzUpdated>(OnHzUpdated);
			Messenger.AddListener<NGameOver>(OnGameOver);
			Messenger.AddListener<NScoreUpdated>(OnScoreUpdated);
			Messenger.AddListener<NRepairJobUpdated>(OnRepairUpdate);
			Messenger.AddListener<NWeatherEffectsUpdated>(OnWeatherUpdated);
			Messenger.AddListener<NProgressUpdated>(OnProgressUpdated);
			Messenger.AddListener<NTriggerProgressAudio>(OnProgressTrigger);
			Messenger.AddListener<NEventCardOpen>(OnEventCardOpen);
			Messenger.AddListener<NEventCardClose>(OnEventCardClose);
			Messenger.AddListener<NEnterPanel> (OnEnterPanel);
			Messenger.AddListener<NExitPanel> (OnExitPanel);
			Messenger.AddListener<NNotEnoughCurrency> (OnNotEnoughCurrency);
			Messenger.AddListener<NUnlockLevelButton> (OnUnlockingLevelbutton);
			Messenger.AddListener<NFlashingWarning> (OnFlashingWarning);
		}

		void OnPointerDown(NPointerDown msg) {

		}

		void OnPointerUp(NPointerUp msg) {

		}

		void OnPointerClick(NPointerClick msg) {

		}

		void OnPlacedEntity(NPlacedEntity msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			// Cable, consumer and producer all play the same drop sound; other base types play
			// nothing.
			switch (btype) {
			case EntityType.CABLE:
				AudioManager.PlaySound ("SFX/Tiles/DropTile", go);
				break;
			case EntityType.CONSUMER:
				AudioManager.PlaySound("SFX/Tiles/DropTile", go);
				break;
			case EntityType.PRODUCER:
				AudioManager.PlaySound("SFX/Tiles/DropTile", go);
				break;


			}
		}

		void OnPowerOnOffEntity(NTurnOnOffEntity msg) {
			if (!isInLevel) return;
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			if (msg.status) {
				switch (btype) {
				case EntityType.CABLE:
					break;
				case EntityType.CONSUMER:
					break;
				case EntityType.PRODUCER:
					break;


				}
			} else {
				switch (btype) {
				case EntityType.CABLE:
					break;
				case EntityType.CONSUMER:
					break;
				case EntityType.PRODUCER:
					break;


				}
			}
		}

		void OnConnectEntity(NEntityConnected msg) {
			if (!isInLevel) return;
		}

		void OnDisconnectEntity(NEntityDisconnected msg) {
			if (!isInLevel) return;
		}

		void OnConnectEntityToCircuit(NEntityConnectedToCircuit msg) {
			if (!isInLevel) return;
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			GameObject go = msg.entity.GetGameObject ();
			switch (btype) {
			case EntityType.CABLE:
				AudioManager.PlaySound ("SFX/Tiles/ConnectLine", go);
				break;
			case EntityType.CONSUMER:
				AudioManager.PlaySound ("SFX/Tiles/ConnectLine", go);
				break;
			case EntityType.PRODUCER:
				AudioManager.PlaySound ("SFX/Tiles/ConnectLine", go);
				break;


			}
		}

		void OnDisconnectEntityFromCircuit(NEntityDisconnectedFromCircuit msg) {
			if (!isInLevel) return;
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			GameObject go = msg.entity.GetGameObject ();
			switch (btype) {
			case EntityType.CABLE:
				AudioManager.PlaySound ("SFX/Tiles/DisconnectLine", go);
				break;
			case EntityType.CONSUMER:
				AudioManager.PlaySound ("SFX/Tiles/DisconnectLine", go);
				break;
			case EntityType.PRODUCER:
				AudioManager.PlaySound ("SFX/Tiles/DisconnectLine", go);
				break;


			}
		}

		/// <summary>
		/// Breakdowns play the overload sound but leave any tension loop running.
		/// </summary>
		void OnBreakDownEntity(NBreakDownEntity msg) {
			if (!isInLevel) return;
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			GameObject go = msg.entity.GetGameObject ();
			switch (btype) {
			case EntityType.CABLE:
				AudioManager.PlaySound ("SFX/Tiles/LineBroken", go);
				break;
			case EntityType.CONSUMER:
				AudioManager.PlaySound ("SFX/Tiles/LineBroken", go);
				break;
			case EntityType.PRODUCER:
				AudioManager.PlaySound ("SFX/Tiles/LineBroken", go);
				break;
			}
		}

		void OnOverloadedEntity(NOverloadedEntity msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			AudioManager.PlaySound ("SFX/Tiles/LineBroken", go);
			// An overloaded object also ends its tension loop, because it leaves tensionedCables
			// here.
			RemoveOverloadCable (go);
		}

		void OnTensionUpdated(NTensionUpdated msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			// Positive tension starts the loop once per object but updates the Tension parameter
			// on every event; zero or below stops the loop.
			if (msg.newvalue > 0) {
				AddOverloadCable (go);

				Fabric.EventManager.Instance.SetParameter ("SFX/Tiles/Tension", "Tension", msg.newvalue, go);
			} else {
				RemoveOverloadCable (go);
			}
		}




		void OnRemovedEntity(NRemovedEntity msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			AudioManager.PlaySound ("SFX/Tiles/DeleteTile", go);
			// Stops any tension loop so it doesn't outlive the removed object.
			RemoveOverloadCable (go);
		}

		void OnSelectEntity(CSelectEntity msg) {
			if (!isInLevel) return;
			// Only user selections make a sound; selections made by code pass silently.
			if (!msg.byUser) {
				return;
			}
			GameObject go = msg.entity.GetGameObject ();
			EntityType btype = EntityTypeHelper.GetBaseType (msg.entity.Data.Type);
			switch (btype) {
			case EntityType.CABLE:
				AudioManager.PlaySound ("SFX/Tiles/DropTile", go);
				break;
			case EntityType.CONSUMER:
				AudioManager.PlaySound ("SFX/Tiles/DropTile", go);
				break;
			case EntityType.PRODUCER:
				AudioManager.PlaySound("SFX/Tiles/DropTile", go);
				break;


			}
		}

		/// <summary>
		/// Runs without the isInLevel check. Production is scaled per source before it reaches
		/// Fabric: hydro divides by 100, solar by 10, and wind passes unchanged. A production of 50
		/// becomes 0.5 on hydro and 5 on solar.
		/// </summary>
		void OnProductionChanged(NProductionChanged msg) {
			GameObject go = msg.entity.AudioHolder.gameObject;
			EntityType btype = EntityTypeHelper.GetProductionType (msg.entity.Data.Type);
			switch (btype) {
			
			case EntityType.WATER:
				Fabric.EventManager.Instance.SetParameter ("SFX/Generators/Hydro", "Production", msg.production/100f, go);
				break;
			case EntityType.SUN:
				Fabric.EventManager.Instance.SetParameter ("SFX/Generators/Solar", "Production", msg.production/10f, go);
				break;
			case EntityType.WIND:
				Fabric.EventManager.Instance.SetParameter ("SFX/Generators/Wind", "Production", msg.production, go);
				break;

			}
		}

		void OnFlashingWarning(NFlashingWarning msg) {

			// Plays on the warning's owner object, outside levels too.
			AudioManager.PlaySound ("SFX/UI/Power Meter/Warning", msg.owner);
		}

		void OnConsumerHappynessChanged(NConsumerHappynessChanged msg) {
			GameObject go = msg.entity.AudioHolder.gameObject;
			// The raw happiness value goes straight to the City-Status parameter on the entity's
			// audio holder.
			Fabric.EventManager.Instance.SetParameter ("SFX/UI/Notification/City-Status", "Happiness", msg.value, go);

		}

		void OnNotEnoughCurrency(NNotEnoughCurrency msg) {
			AudioManager.PlaySound ("SFX/UI/Error");
		}

		void OnLevelLoaded(NLevelLoaded msg) {
			isInLevel = true;
			// Clears any cables left from before, so the new level starts with no tension loops.
			tensionedCables.Clear ();
			// Fades SFX and ambience back in before the levels bus gets the volume saved at the
			// last unload.
			UnMuteSounds();
			AudioManager.ObjectReferences.SFXLevelsController.SetVolume(this.LevelsVolume);
			// The power meter and progress sounds start on every level load; the ambience loops
			// start only while ambIsPlaying is false.
			AudioManager.PlaySound ("SFX/UI/Power Meter/Feedback");
			AudioManager.PlaySound ("SFX/UI/Progress");
			if (!ambIsPlaying) {
				AudioManager.PlaySound ("Amb/General");
				AudioManager.PlaySound ("Amb/Wind"); 
				AudioManager.PlaySound ("Amb/Rain");
				AudioManager.PlaySound ("Amb/Snow");
				ambIsPlaying = true;
			}
		}		

		/// <summary>
		/// The Contains check means repeated positive tension updates never start a second loop for
		/// the same object.
		/// </summary>
		void AddOverloadCable(GameObject go) {
			if (tensionedCables.Contains(go)) return;
			AudioManager.PlaySound ("SFX/Tiles/Tension", go);
			tensionedCables.Add(go);
		}

		void RemoveOverloadCable(GameObject go) {
			if (!tensionedCables.Contains(go)) return;
			AudioManager.StopSound("SFX/Tiles/Tension", go);
			tensionedCables.Remove (go);
		}

		void OnLevelUnload(NLevelBeforeUnloading msg) {
			// Saves the levels bus volume before zeroing it, so OnLevelLoaded can restore it.
			this.LevelsVolume = AudioManager.ObjectReferences.SFXLevelsController.Volume;
			AudioManager.ObjectReferences.SFXLevelsController.SetVolume(0f);
			isInLevel = false;
			MuteSounds ();
			// Walks backwards because RemoveOverloadCable removes from the list, which shifts
			// later indexes.
			for (int i = tensionedCables.Count - 1; i >= 0; i--) {
				GameObject go = tensionedCables [i];
				RemoveOverloadCable (go);
			}
			tensionedCables.Clear ();
		}

		void OnWeatherUpdated(NWeatherEffectsUpdated msg) {
			if (!isInLevel) return;
			// Temperature is offset by 20 before it reaches Fabric; for example, -5 becomes 15.
			float temperature = msg.weatherData.temperature + 20;
			float rainIntensity = msg.rainIntensity;
			float windIntensity = msg.windIntensity;
			float snowIntensity = msg.snowIntensity;
			bool windEnabled = msg.windEnabled;
			bool lightRainEnabled = msg.lightRainEnabled;
			bool heavyRainEnabled =  msg.heavyRainEnabled;
			bool lightSnowEnabled = msg.lightSnowEnabled;
			bool heavySnowEnabled = msg.heavySnowEnabled;
			Fabric.EventManager.Instance.SetParameter("Amb/General", "Temperature", temperature, null);
			// Each intensity is forced to 0 while its weather is off, so a stopped effect does not
			// keep its last intensity.
			if (lightRainEnabled||heavyRainEnabled) {
				Fabric.EventManager.Instance.SetParameter("Amb/Rain", "Intensity", rainIntensity, null);
			} else {
				Fabric.EventManager.Instance.SetParameter("Amb/Rain", "Intensity", 0f, null);
			}
			if (windEnabled) {
				Fabric.EventManager.Instance.SetParameter("Amb/Wind", "Intensity", windIntensity, null);
			} else {
				Fabric.EventManager.Instance.SetParameter("Amb/Wind", "Intensity", 0f, null);
			}
			if (lightSnowEnabled||heavySnowEnabled) {
				Fabric.EventManager.Instance.SetParameter("Amb/Snow", "Intensity", snowIntensity, null);
			} else {
				Fabric.EventManager.Instance.SetParameter("Amb/Snow", "Intensity", 0f, null);
			}
		}

		void OnHouseWindowUpdated(NHouseWindowUpdated msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			// The positive popup plays only once the window value reaches 1.0 or more.
			if (msg.percentage >= 1.0f) {
				AudioManager.PlaySound ("SFX/UI/Notification/Popup/Positive", go);
			}
		}

		void OnRepairUpdate(NRepairJobUpdated msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			switch (msg.status) {
			// Begin plays the click without a game object and starts the in-progress loop on the
			// entity being repaired.
			case GenericStatus.BEGIN:
				AudioManager.PlaySound ("SFX/UI/Notification/Repair-Click");
				AudioManager.PlaySound ("SFX/UI/Notification/Repair-In-Progress", go);
				break;
			case GenericStatus.END:
				// Stopped on this entity only, so other repairs in progress keep their sound.
				AudioManager.StopSound ("SFX/UI/Notification/Repair-In-Progress", go);
				AudioManager.PlaySound ("SFX/UI/Notification/Repair-Click");
				break;
			}
		}

		void OnHzUpdated(NHzUpdated msg) {
			if (!isInLevel) return;
			// Hz is scaled by a tenth; 50 becomes 5.
			Fabric.EventManager.Instance.SetParameter ("SFX/UI/Power Meter/Feedback", "Hz", msg.hz/10.0f, null);
		}


		void OnGameOver(NGameOver msg) {
			switch(msg.status) {
			case GenericStatus.WON:
				int stars = msg.stars;
				// Three stars plays the perfect sound and any other star count plays the ordinary
				// one; both reset and stop the progress sound. A loss plays nothing.
				switch (stars) {
				case 3:
					AudioManager.PlaySound ("SFX/UI/Level-Completed-Perfect");
					Fabric.EventManager.Instance.SetParameter ("SFX/UI/Progress", "Value", 0f, null);
					AudioManager.StopSound ("SFX/UI/Progress");
					break;
				default:
					AudioManager.PlaySound ("SFX/UI/Level-Completed");
					Fabric.EventManager.Instance.SetParameter ("SFX/UI/Progress", "Value", 0f, null);
					AudioManager.StopSound ("SFX/UI/Progress");
					break;
				}
				break;
			case GenericStatus.LOST:
				break;
			}
		}

		void OnScoreUpdated(NScoreUpdated msg) {
		}

		void OnProgressUpdated(NProgressUpdated msg) {
		}

		void OnProgressTrigger(NTriggerProgressAudio msg) {
			if (!isInLevel) return;
			// The progress value is forwarded unchanged; OnGameOver resets it to 0.
			Fabric.EventManager.Instance.SetParameter ("SFX/UI/Progress", "Value", msg.value, null);
		}

		void OnGUIButtonClick(NGUIButtonClick msg) {
			// Every GUI button click plays the click, in or out of a level.
			AudioManager.PlaySound ("SFX/UI/Click");
		}

		void OnAdjusterChangeValue(NValueAdjusterChanged msg) {
			if (!isInLevel) return;			
			if (msg.binary) {
				// A binary value counts as on only when it is exactly 1, and a sound plays only
				// when the state flips.
				bool value = msg.value == 1f;
				if (lastPowerValueBool != value) {
					lastPowerValueBool = value;
					if (value) {
						AudioManager.PlaySound ("SFX/UI/Power Setting/Binary-On");				
					} else {
						AudioManager.PlaySound ("SFX/UI/Power Setting/Binary-Off");
					}
				}
			} else {
				// Rounded to hundredths: 0.504 gives 50 and 0.506 gives 51, so only crossing a
				// step plays Steps.
				int value = Mathf.RoundToInt(msg.value * 100f);
				if (value != lastPowerValue) {
					lastPowerValue = value;
					AudioManager.PlaySound("SFX/UI/Power Setting/Steps");
				}
			}
		}

		void OnEntityNotificationAppear(NNotificationAppear msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			AudioManager.PlaySound ("SFX/UI/Notification/Popup/Negative", go);
		}

		void OnEntityNotificationDisappear(NNotificationDisappear msg) {
			if (!isInLevel) return;
		}

		void OnEntityNotificationOpen(NNotificationOpen msg) {
			if (!isInLevel) return;
			GameObject go = msg.entity.GetGameObject ();
			AudioManager.PlaySound ("SFX/UI/Notification/Popup/Open", go);
		}

		void OnEntityNotificationClose(NNotificationClose msg) {
		}

		void OnTutorialTextboxShow(CShowTextBox msg) {
			if (!isInLevel) return;
			// One tick for each tutorial text box shown inside a level.
			AudioManager.PlaySound ("SFX/UI/Tick 1");
		}

		void OnEventCardOpen(NEventCardOpen msg) {
		}

		void OnEventCardClose(NEventCardClose msg) {
		}

		void OnEnterPanel(NEnterPanel msg) {
			switch(msg.type) {
			case UIPanelType.MENU_PAUSE:
				// Volumes are saved only while at full level, not in a fade or mute; a zero
				// duration mutes at once, and exiting the pause panel restores each bus.
				if (fade >= 1f) {
					SFXVolume = AudioManager.ObjectReferences.SFXController.Volume;
					AmbVolume = AudioManager.ObjectReferences.AmbController.Volume;
				}
				TransitionSound(1f, 0f, 0f);
				break;
			}

		}

		void OnExitPanel(NExitPanel msg) {
			switch (msg.type) {
			case UIPanelType.MENU_PAUSE:
				// A zero duration restores both buses to their saved volumes at once.
				TransitionSound (0f, 1f, 0f);
				break;
			}
		}

		void OnUnlockingLevelbutton(NUnlockLevelButton msg) {
			// The sequence is one-based in the event name: sequence 0 plays Level-Unlock_01 and
			// sequence 9 plays Level-Unlock_010.
			AudioManager.PlaySound ("SFX/UI/Level-Unlock_0"+ (msg.sequence+1));
		}



		void MuteSounds() {
			// Saves the volumes only at full fade, then fades from the current fade to 0 over 1.2
			// seconds, so a mute during a partial fade continues from where it is.
			if (fade >= 1f) {
				SFXVolume = AudioManager.ObjectReferences.SFXController.Volume;
				AmbVolume = AudioManager.ObjectReferences.AmbController.Volume;
			}
			TransitionSound(fade, 0, 1.2f);
		}

		void UnMuteSounds() {
			// Skips the fade when both saved volumes are below 0.01; otherwise it fades from 0 to
			// 1 over 3 seconds, whatever the current fade.
			if(SFXVolume >= 0.01 || AmbVolume >= 0.01) {
				TransitionSound(0, 1f, 3f);
			}
		}

		void TransitionSound(float start, float end, float duration) {
			// AudioHooks is not a MonoBehaviour, so the coroutine runs on the CoroutineHelper
			// singleton. Earlier transitions are not stopped; each running one writes fade every
			// frame until its own t reaches 1.
			MonoSingleton<CoroutineHelper>.instance.StartCoroutine(Transition(start, end, duration));
		}

		/// <summary>
		/// Moves the fade from start to end and sets the SFX and ambience buses to that share of
		/// their saved volumes on each frame. A duration of 0 makes t infinite, so it jumps
		/// straight to the end value.
		/// </summary>
		IEnumerator Transition(float start, float end, float duration) {
			float t = 0f;
			while (t < 1f) {
				t += Time.deltaTime/duration;
				// Clamping makes the last frame land exactly on the end value before the loop
				// exits.
				if (t >= 1f) {
					t = 1f;
				}
				fade = Mathf.Lerp (start, end, t);
				AudioManager.ObjectReferences.SFXController.SetVolume (fade * SFXVolume);
				AudioManager.ObjectReferences.AmbController.SetVolume (fade * AmbVolume);
				yield return null;
			}
		}
			
			

		void Log(string msg) {
		}
	}
}
