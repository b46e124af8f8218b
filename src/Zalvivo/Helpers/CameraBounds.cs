/*
 * Registers itself as the bounds of a MobileTouchCamera. On each level load it takes the level's
 * bounds radius, resets the camera anchor and moves to the level's camera position. With no camera
 * set, it only warns and never subscribes.
 */
namespace Zalvivo.Helpers {
	using UnityEngine;
	using SyvoTra;
	using SollaVik;

	[AddComponentMenu("Zalvivo/Camera/Bounds")]
	public class CameraBounds : MonoBehaviour {
		public MobileTouchCamera mobileTouchCamera;
		public float radius = 1;

		private void Start() {
			if (mobileTouchCamera == null) {
				D.Warn("Camera controller hasn't been set on CameraBounds");
				return;
			}
			mobileTouchCamera.bounds = this;
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
		}

		private void OnLevelLoaded(NLevelLoaded msg)
		{
			radius = msg.level.levelData.cameraBoundsRadius;
			mobileTouchCamera.anchor.localPosition = Vector3.zero;
			transform.position = msg.level.levelData.cameraPosition;
		}
	}
}
