// Stand-in for UnityEngine.EventSystems.EventSystem, UIBehaviour and the input modules: no input is routed, selection is kept.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        static EventSystem() { Engine.Resetting += () => enabledSystems.Clear(); }

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;

        /// <summary>The most recently enabled EventSystem that is still enabled.</summary>
        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[enabledSystems.Count - 1] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        protected override void OnEnable()
        {
            base.OnEnable();
            enabledSystems.Remove(this);
            enabledSystems.Add(this);
        }

        protected override void OnDisable()
        {
            enabledSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        /// <summary>Sends OnSelect to the new selection; a call made from inside OnSelect is refused, as in Unity.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                // The old selection gets no OnDeselect here, unlike Unity, which sends it before
                // switching.
                m_CurrentSelected = selected;
                ExecuteEvents.Execute<ISelectHandler>(m_CurrentSelected, pointer, (h, d) => h.OnSelect(d));
            }
            m_SelectionGuard = false;
        }
    }

    /// <summary>
    /// These modules process no input, while Unity's modules turn mouse, keyboard or touch input
    /// into pointer, selection and navigation events.
    /// </summary>
    public abstract class BaseInputModule : UIBehaviour { }

    public class StandaloneInputModule : BaseInputModule { }

    public class TouchInputModule : BaseInputModule { }
}
