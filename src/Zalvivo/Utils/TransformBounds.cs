using UnityEngine;

namespace Zalvivo.Utils
{
    /// <summary>
    /// Keeps its orthographic camera's view inside world bounds along x. A drag may take it out;
    /// on frames without a drag it is pulled back towards the nearest edge.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class TransformBounds : MonoBehaviour
    {
        [SerializeField]
        private Bounds bounds;
        [SerializeField, Range(0f, 1f)]
        private float pullBack = .2f;

        private bool isDragging;

        public bool isOutsideBounds { get; private set; }

        public Bounds GetBounds()
        {
            return bounds;
        }

        /// <summary>
        /// Called on every frame the pointer drags, so the view is not pulled back meanwhile.
        /// </summary>
        public void OnPointerMove(Vector2 dtScreen)
        {
            isDragging = true;
        }

        private void LateUpdate()
        {
            Vector3 pos = transform.position;
            float inside = ClampX(GetComponent<Camera>(), bounds, pos.x);
            isOutsideBounds = inside != pos.x;
            if (isOutsideBounds && !isDragging)
            {
                // Snaps the last hundredth, which a lerp alone would never cover.
                pos.x = Mathf.Abs(inside - pos.x) < .01f ? inside : Mathf.Lerp(pos.x, inside, pullBack);
                transform.position = pos;
            }
            isDragging = false;
        }

        /// <summary>
        /// The nearest x at which the camera's view lies within the bounds.
        /// </summary>
        internal static float ClampX(Camera cam, Bounds bounds, float x)
        {
            float halfWidth = cam.aspect * cam.orthographicSize;
            return Mathf.Clamp(x, bounds.center.x - bounds.extents.x + halfWidth, bounds.center.x + bounds.extents.x - halfWidth);
        }
    }
}
