using System;
using UnityEngine;
using UnityEngine.Events;

namespace SyvoTra {

	/// <summary>
	/// Event raised with the 3D hit of a picked item (MobileTouchCamera.OnPickItem).
	/// </summary>
	[Serializable]
	public class UnityEventWithRaycastHit : UnityEvent<RaycastHit> {
	}

	/// <summary>
	/// Event raised with the 2D hit of a picked item (MobileTouchCamera.OnPickItem2D).
	/// </summary>
	[Serializable]
	public class UnityEventWithRaycastHit2D : UnityEvent<RaycastHit2D> {
	}
}
