// Stand-in for UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private bool m_Used;

        /// <summary>
        /// The event system is ignored; Unity keeps it for selectedObject and currentInputModule.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }

        public bool used { get { return m_Used; } }
        public void Use() { m_Used = true; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public RaycastResult pointerCurrentRaycast { get; set; }
        public Vector2 position { get; set; }
        public int clickCount { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
    }
}
