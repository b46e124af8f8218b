/*
 * Averages the frequency of the circuits that have producers into one network value and dispatches
 * NHzUpdated whenever that value changes. It also holds the static rules that turn production and
 * consumption into a frequency, and a frequency into a balance status and a colour. The thresholds
 * are static fields shared by CalculateHz, GetStatus and the gradient built in the constructor, so
 * changing them changes all three. GetStatus and GetHzColor treat a value of 100 as no data.
 */
using Zalvivo;
using Zalvivo.UI;
using SollaVik;

using UnityEngine;

namespace Zalvivo.Managers {
	// Monitors the electricity frequency and handles behaviours for it
	public class HzMonitor {
		public enum HzBalanceStatus {
			None,
			/// <summary>
			/// NoData shares the value of None.
			/// </summary>
			NoData = None,
			Under,
			Balanced,
			Over
		}

		public static float perfectHz = 50;
		public static float minHz = 48;
		public static float maxHz = 52;
		public static float underProduction = 49.8f;
		public static float overProduction = 50.2f;

		float _hertz = perfectHz;

		NHzUpdated hzUpdated;
		CircuitMonitor circuitMonitor;

		public static Gradient hzGradient { get; private set; }

		/// <summary>
		/// Dispatches only when the value changes, reusing one NHzUpdated message for every
		/// dispatch.
		/// </summary>
		public float Hz {
			get { return _hertz; }
			private set {
				if (_hertz == value) return;
				_hertz = value;
				hzUpdated.hz = _hertz;
				Messenger.Dispatch (hzUpdated);
			}
		}

		public HzMonitor (ModuleRefs modules) {
			circuitMonitor = modules.circuitMonitor;
			hzUpdated = new NHzUpdated ();
			hzGradient = new Gradient ();
			// Key times are frequencies divided by 100, matching the lookup in GetHzColor, so 48
			// Hz sits at 0.48. Pairs of keys share the times 49.8 and 50.2, which gives hard steps
			// into and out of green, with blends between 48 and 49.8 and between 50.2 and 52.
			GradientColorKey[] gc = new GradientColorKey[6];
			gc[0].color = MonoSingleton<ColorManager>.instance.hzMaxUnder;
			gc[0].time = (minHz / 100.0f);
			gc[1].color = MonoSingleton<ColorManager>.instance.hzMinUnder;
			gc[1].time = (underProduction / 100.0f);
			gc[2].color = MonoSingleton<ColorManager>.instance.green;
			gc[2].time = (underProduction / 100.0f);
			gc[3].color = MonoSingleton<ColorManager>.instance.green;
			gc[3].time = (overProduction / 100.0f);
			gc[4].color = MonoSingleton<ColorManager>.instance.hzMinOver;
			gc[4].time = (overProduction / 100.0f);
			gc[5].color = MonoSingleton<ColorManager>.instance.hzMaxOver;
			gc[5].time = (maxHz / 100.0f);
			GradientAlphaKey[] ga = new GradientAlphaKey[2];
			ga[0].alpha = 1;
			ga[0].time = 0;
			ga[1].alpha = 1;
			ga[1].time = 1;
			hzGradient.SetKeys (gc, ga);
		}

		public void Update () {
			float hertz = 0;
			int circuitCount = 0;

			bool noConsumers = true;
			float overproductionSum = 0;
			int overproductionCount = 0;
			float underproductionSum = 0;
			int underproductionCount = 0;
			// Circuits without producers are left out of the average; two producing circuits at 50
			// and 52 give 51.
			for (int i = 0; i < circuitMonitor.GetCircuits ().Count; i ++) {
				CircuitData circuit = circuitMonitor.GetCircuits () [i];
				if (circuit.producers == 0) {
					continue;
				}
				if (circuit.consumers > 0) {
					noConsumers = false;
				}
				if (circuit.Hz > overproductionSum) {
					overproductionSum += circuit.Hz;
					overproductionCount ++;
				}
				if (circuit.Hz < underproductionSum) {
					underproductionSum += circuit.Hz;
					underproductionCount ++;
				}
				hertz += circuit.Hz;
				circuitCount ++;
			}
			if (circuitCount != 0) {
				hertz /= circuitCount;

			}
			// When no counted circuit has consumers, including when no circuit is counted, the
			// network reads minHz.
			if (noConsumers) {
				hertz = minHz;
			}

			Hz = hertz;
		}

		/// <summary>
		/// Both values zero gives the perfect 50. No production gives 0 and no consumption gives
		/// infinity, both outside the clamp. Otherwise each unit of surplus adds 0.05 Hz, clamped
		/// to 48 to 52: production 30 and consumption 10 give 51, while production 10 and
		/// consumption 100 give 45.5, clamped to 48.
		/// </summary>
		public static float CalculateHz (float production, float consumption) {
			if (production == 0 && consumption == 0) {
				return perfectHz;
			}
			if (production == 0) {
				return 0;
			}
			if (consumption == 0) {
				return float.PositiveInfinity;
			}
			return Mathf.Clamp (perfectHz + 0.05f * (production - consumption), minHz, maxHz);
		}

		/// <summary>
		/// Infinity counts as Over and 0 counts as Under.
		/// </summary>
		public static HzBalanceStatus GetStatus (float hz) {
			if (hz == 100) {
				return HzBalanceStatus.None;
			}
			if (hz < underProduction) {
				return HzBalanceStatus.Under;
			}
			if (hz > overProduction) {
				return HzBalanceStatus.Over;
			}
			return HzBalanceStatus.Balanced;
		}

		/// <summary>
		/// Balanced values are plain green; other values except 100 are read from the gradient at
		/// hz divided by 100.
		/// </summary>
		public static Color GetHzColor (float hz) {
			if (GetStatus (hz) == HzBalanceStatus.Balanced) {
				return MonoSingleton<ColorManager>.instance.green;

			}
			if (hz == 100) {
				return MonoSingleton<ColorManager>.instance.black;
			}
			return hzGradient.Evaluate (hz/100.0f);
		}
	}
}
