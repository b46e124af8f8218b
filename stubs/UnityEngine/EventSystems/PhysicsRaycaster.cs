// Stand-in for UnityEngine.EventSystems BaseRaycaster and PhysicsRaycaster, with the game's non-stock members
// (SetRaycastLimit, raycastLimit, CurrentRaycastHit, Raycast into an array).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour { }

    public class PhysicsRaycaster : BaseRaycaster
    {
        /// <summary>All layers until set.</summary>
        public LayerMask eventMask { get; set; } = -1;

        /// <summary>At most this many results per Raycast; 0 means only the array's length limits them.</summary>
        public int raycastLimit { get; private set; }

        /// <summary>The nearest hit of the last Raycast that hit something.</summary>
        public RaycastHit CurrentRaycastHit { get; set; }

        /// <summary>The camera on this object, else the main camera.</summary>
        public Camera eventCamera
        {
            get
            {
                Camera c = GetComponent<Camera>();
                return c != null ? c : Camera.main;
            }
        }

        public void SetRaycastLimit(int limit) { raycastLimit = limit; }

        /// <summary>Fills results, nearest first, from a physics ray through the event's screen position; returns the count.</summary>
        public int Raycast(PointerEventData eventData, RaycastResult[] results)
        {
            Camera cam = eventCamera;
            if (cam == null) return 0;
            Ray ray = cam.ScreenPointToRay(eventData.position);
            List<RaycastHit> hits = Physics.RaycastAll(ray, cam.farClipPlane - cam.nearClipPlane, eventMask);
            int count = System.Math.Min(hits.Count, results.Length);
            if (raycastLimit > 0) count = System.Math.Min(count, raycastLimit);
            for (int i = 0; i < count; i++)
            {
                results[i] = new RaycastResult
                {
                    gameObject = hits[i].collider.gameObject,
                    distance = hits[i].distance,
                    worldPosition = hits[i].point,
                    worldNormal = hits[i].normal,
                    screenPosition = eventData.position,
                };
            }
            if (count > 0) CurrentRaycastHit = hits[0];
            return count;
        }
    }
}
