using DG.Tweening;
using UnityEngine;

namespace Zalvivo.Utils
{
    /// <summary>
    /// Moves its camera along x to a point, stopping where the view meets the bounds of its
    /// TransformBounds.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class FocusBounds : MonoBehaviour
    {
        [SerializeField]
        private float duration = 1f;

        public void FocusOn(Vector3 worldPos)
        {
            float x = worldPos.x;
            TransformBounds bounds = GetComponent<TransformBounds>();
            if (bounds != null)
            {
                x = TransformBounds.ClampX(GetComponent<Camera>(), bounds.GetBounds(), x);
            }
            transform.DOKill();
            transform.DOMove(new Vector3(x, transform.position.y, transform.position.z), duration);
        }
    }
}
