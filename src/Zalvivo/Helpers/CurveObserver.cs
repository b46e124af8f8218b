/*
 * Tracks the latest turning points of a stream of values. When the values start rising, the
 * previous value becomes Through; when they stop rising, the previous value becomes Peak. For
 * example, 1, 3, 2 gives Peak 3 and Through 0.
 */
namespace Zalvivo.Helpers {
	using UnityEngine;

	public class CurveObserver
	{
		private float prevValue;

		private float tempThrough;
		private float currentThrough;

		private float tempPeak;
		private float currentPeak;

		private bool goingUp;

		public CurveObserver() { }
		
		public void Update(float value) {
			if(value > prevValue) {
				if(!goingUp) {
					goingUp = true;
					currentThrough = prevValue;
				}
				if(value > tempPeak) {
					tempPeak = value;
				}
			} else {
				if(goingUp) {
					currentPeak = prevValue;
					goingUp = false;
				}
				if(value < tempThrough) {
					tempThrough = value;
				}	
			}
			prevValue = value;
		}

		public float Peak {
			get {
				return currentPeak;
			}
		}

		public float Through {
			get {
				return currentThrough;
			}
		}
	}
}
