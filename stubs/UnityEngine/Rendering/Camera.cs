// Stand-in for UnityEngine.Camera: draws nothing; screen/world conversions use a plain projection from its transform.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float customAspect = -1f;

        /// <summary>The first enabled live camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.Live<Camera>())
                    if (c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Width over height of the screen unless set.</summary>
        public float aspect
        {
            get { return customAspect > 0f ? customAspect : (float)pixelWidth / pixelHeight; }
            set { customAspect = value; }
        }

        public void ResetAspect() { customAspect = -1f; }

        /// <summary>Half the view's height at the given distance in front of the camera.</summary>
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5) * distance;
        }

        /// <summary>x, y in pixels from the bottom left; z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeight(local.z), halfW = halfH * aspect;
            return new Vector3(
                (local.x / halfW + 1f) * 0.5f * pixelWidth,
                (local.y / halfH + 1f) * 0.5f * pixelHeight,
                local.z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeight(position.z), halfW = halfH * aspect;
            Vector3 local = new Vector3(
                (position.x / pixelWidth * 2f - 1f) * halfW,
                (position.y / pixelHeight * 2f - 1f) * halfH,
                position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>From the near plane, through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : start - transform.position;
            return new Ray(start, direction);
        }
    }
}
