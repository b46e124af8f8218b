/*
 * Caches a MonoBehaviour's transform and gameObject on first access through the Transform and
 * GameObject properties, then returns the cached references.
 */
using UnityEngine;

namespace SyvoTra {

	public class MonoBehaviourWrapped : MonoBehaviour {

		#region protected properties

		Transform cachedTransform;
		GameObject cachedGO;

		#endregion


		#region public properties

		public Transform Transform {
			get {
				if( cachedTransform == null ) {
					cachedTransform = transform;
				}
				return cachedTransform;
			}
		}

		public GameObject GameObject {
			get {
				if( cachedGO == null ) {
					cachedGO = gameObject;
				}
				return cachedGO;
			}
		}

		#endregion
	}
}
