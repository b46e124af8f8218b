/*
 * Progress bar driven by NScoreUpdated. It scales the bar image horizontally by msg.progress,
 * moves the cap to the bar's right end, colors both from activity and score delta, shows the hint
 * and moves the sparks near the cap. NTriggerProgressAudio emits sparks in proportion to its
 * value.
 */
using UnityEngine;
using Zalvivo.Managers;
using SollaVik;
using UnityEngine.UI;

namespace Zalvivo.UI {
	public class LevelProgressBar : MonoBehaviour {
		public ParticleSystem sparks;
		public Image progressBar;
		public Image progressBarCap;
		public Text hintText;

		Vector3[] corners;

		void Awake() {
			corners = new Vector3[4];
		}

		void Start() {
			Messenger.AddListener<NScoreUpdated>(OnScoreUpdated);
			Messenger.AddListener<NTriggerProgressAudio>(OnProgressAudio);
			sparks.Stop();
		}

		void OnScoreUpdated(NScoreUpdated msg) {
			// Updates are skipped while HyperTime is paused, so the bar holds its last state.
			if (progressBar == null || HyperTime.paused) return;
			RectTransform barRectTransform = progressBar.rectTransform;
			RectTransform capRectTransform = progressBarCap.rectTransform;

			Vector3 localScale = barRectTransform.localScale;
			// NaN progress is drawn as 0; e.g. progress 0.4 on a 500-wide bar puts the cap 200
			// units right of the bar's local x.
			localScale.x = float.IsNaN(msg.progress) ? 0 : msg.progress;
			barRectTransform.localScale = localScale;

			Vector3 localPos = capRectTransform.localPosition;
			localPos.x = barRectTransform.localPosition.x;
			localPos.x += barRectTransform.rect.width * barRectTransform.localScale.x;
			capRectTransform.localPosition = localPos;

			Color color;
			// Inactive is black and a positive delta is green; a zero or negative delta is red.
			if (!msg.isActive) {
				color = Color.black;
			}
			else if (msg.delta > 0) {
				color = ColorManager.instance.green;
			}
			else if (msg.delta < 0) {
				color = ColorManager.instance.red;
			}
			else {
				color = ColorManager.instance.red;
			}

			progressBar.color = color;
			progressBarCap.color = color;
			hintText.text = msg.hint;

			ClearCorners();
			capRectTransform.GetWorldCorners(corners);

			// Places the sparks near the cap's bottom-right world corner (index 3), offset by 15
			// with depth 20, converted through Camera.main.ScreenToWorldPoint.
			sparks.gameObject.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(corners[3].x + 15f, corners[3].y  + 15f, 20f));
		}

		//workaround for Unity bug?, where corners is not empty upon subsequent calls to GetWorldCoordinates
		void ClearCorners() {
			for (int i = 0, max = corners.Length; i < max; ++i) {
				corners[i] = Vector3.zero;
			}
		}

		void OnProgressAudio(NTriggerProgressAudio msg) {
			if (msg.sequenceDelta > 0) {
				// Only a positive sequenceDelta emits sparks, e.g. value 0.5 emits 25 particles.
				sparks.Emit(Mathf.FloorToInt(msg.value*50));
			}
		}
	}
}
