// Stand-in for UnityEngine.UI Selectable and Button: clicks come only from onClick.Invoke().
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private Image m_Image;
        private bool m_ImageSet;

        public bool interactable { get; set; } = true;

        /// <summary>The target graphic; unless set, the Image on the same object (the editor's default).</summary>
        public Image image
        {
            get { return m_ImageSet ? m_Image : GetComponent<Image>(); }
            set { m_Image = value; m_ImageSet = true; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
