using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyvoTra {
	/// <summary>
	/// Turns the touches, or the left mouse button when there is no touch, into finger, click, drag
	/// and pinch events. Positions are in screen pixels. One finger that moves past the drag
	/// threshold drags, two fingers pinch, and a press released without dragging or pinching is a
	/// click.
	/// </summary>
	public class TouchInputController : MonoBehaviour {

		#region events

		public event Action<Vector3> OnFingerDown;
		public event Action OnFingerUp;
		/// <summary>
		/// Click position and whether it came soon enough after the previous click to be a double
		/// click.
		/// </summary>
		public event Action<Vector3, bool> OnInputClick;
		public event Action<Vector3> OnDragStart;
		/// <summary>
		/// Drag start, current position and a correction offset. The drag is measured from the
		/// finger-down position, so the offset is always zero.
		/// </summary>
		public event Action<Vector3, Vector3, Vector3> OnDragUpdate;
		/// <summary>
		/// Stop position and the movement of the last frame, in pixels per second.
		/// </summary>
		public event Action<Vector3, Vector3> OnDragStop;
		/// <summary>
		/// Pinch centre and the distance between the two fingers.
		/// </summary>
		public event Action<Vector3, float> OnPinchStart;
		/// <summary>
		/// Pinch centre, current distance and the distance when the pinch started.
		/// </summary>
		public event Action<Vector3, float, float> OnPinchUpdate;
		public event Action OnPinchStop;

		#endregion

		[SerializeField] float dragStartDistance = 10.0f;
		[SerializeField] float clickDurationMax = 0.5f;
		[SerializeField] float doubleClickInterval = 0.5f;

		List<Vector3> fingers = new List<Vector3>(2);
		int lastFingerCount;
		Vector3 lastPos;
		Vector3 pressPos;
		float pressTime;
		float lastClickTime = float.MinValue;
		bool isDragging;
		bool isPinching;
		bool isClickPrevented;
		float pinchStartDistance;
		Vector3 dragVelocity;

		void Update() {
			ReadFingers();
			int count = fingers.Count;

			if(lastFingerCount == 0 && count > 0) {
				pressPos = fingers[0];
				lastPos = pressPos;
				pressTime = Time.realtimeSinceStartup;
				isClickPrevented = false;
				if(OnFingerDown != null) OnFingerDown(pressPos);
			}

			if(count >= 2) {
				UpdatePinch();
			} else {
				if(isPinching) {
					isPinching = false;
					if(OnPinchStop != null) OnPinchStop();
					// The finger left on the screen starts a fresh drag measurement.
					if(count == 1) pressPos = fingers[0];
				}
				if(count == 1) {
					UpdateDrag(fingers[0]);
				} else if(lastFingerCount > 0) {
					Release();
				}
			}

			lastFingerCount = count;
		}

		void ReadFingers() {
			fingers.Clear();
			if(Input.touchCount > 0) {
				for(int i = 0; i < Input.touchCount && i < 2; i++) {
					fingers.Add(Input.GetTouch(i).position);
				}
			} else if(Input.GetMouseButton(0)) {
				fingers.Add(Input.mousePosition);
			}
		}

		void UpdateDrag(Vector3 pos) {
			if(!isDragging && Vector3.Distance(pos, pressPos) > dragStartDistance) {
				isDragging = true;
				isClickPrevented = true;
				if(OnDragStart != null) OnDragStart(pressPos);
			}
			if(isDragging && OnDragUpdate != null) {
				OnDragUpdate(pressPos, pos, Vector3.zero);
			}
			dragVelocity = Time.deltaTime > 0 ? (pos - lastPos) / Time.deltaTime : Vector3.zero;
			lastPos = pos;
		}

		void UpdatePinch() {
			Vector3 center = (fingers[0] + fingers[1]) * 0.5f;
			float distance = Vector3.Distance(fingers[0], fingers[1]);
			if(!isPinching) {
				StopDrag(lastPos);
				isPinching = true;
				isClickPrevented = true;
				pinchStartDistance = distance;
				if(OnPinchStart != null) OnPinchStart(center, distance);
			} else if(OnPinchUpdate != null) {
				OnPinchUpdate(center, distance, pinchStartDistance);
			}
			lastPos = center;
		}

		void StopDrag(Vector3 pos) {
			if(!isDragging) return;
			isDragging = false;
			if(OnDragStop != null) OnDragStop(pos, dragVelocity);
		}

		void Release() {
			StopDrag(lastPos);
			float now = Time.realtimeSinceStartup;
			if(!isClickPrevented && now - pressTime <= clickDurationMax) {
				bool isDoubleClick = now - lastClickTime <= doubleClickInterval;
				// A double click is not the first click of another one.
				lastClickTime = isDoubleClick ? float.MinValue : now;
				if(OnInputClick != null) OnInputClick(lastPos, isDoubleClick);
			}
			if(OnFingerUp != null) OnFingerUp();
		}
	}
}
