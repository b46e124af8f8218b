using UnityEngine;

namespace Zalvivo.Managers {

	/// <summary>
	/// Plays and stops sound events through Fabric. A null GameObject plays the event without a
	/// position.
	/// </summary>
	public static class AudioManager {

		public static void PlaySound(string eventName, GameObject go = null) {
			Fabric.EventManager.Instance.PostEvent(eventName, Fabric.EventAction.PlaySound, null, go);
		}

		public static void StopSound(string eventName, GameObject go = null) {
			Fabric.EventManager.Instance.PostEvent(eventName, Fabric.EventAction.StopSound, null, go);
		}

		/// <summary>
		/// The volume buses the sound fades work on: all effects, ambience, and the effects heard
		/// only inside a level.
		/// </summary>
		public static class ObjectReferences {
			public static readonly VolumeController SFXController = new VolumeController();
			public static readonly VolumeController AmbController = new VolumeController();
			public static readonly VolumeController SFXLevelsController = new VolumeController();
		}

		/// <summary>
		/// One volume bus: 0 is silent, 1 (the start value) is full.
		/// </summary>
		public class VolumeController {
			private float volume = 1f;

			public float Volume {
				get { return volume; }
			}

			public void SetVolume(float value) {
				volume = value;
			}
		}
	}
}
