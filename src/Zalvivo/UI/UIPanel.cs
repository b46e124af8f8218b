using UnityEngine;

namespace Zalvivo.UI
{
    /// <summary>
    /// Base of the screens that UIManager shows one at a time. Hide switches the panel's Canvas
    /// off but keeps the GameObject active, so listeners that panels add in Start still run
    /// while hidden.
    /// </summary>
    public class UIPanel : MonoBehaviour
    {
        public UIPanelType type;

        private Canvas _canvas;

        /// <summary>
        /// Looked up on first use, because a subclass Awake hides any base Awake.
        /// </summary>
        protected Canvas canvas
        {
            get
            {
                if (_canvas == null)
                {
                    _canvas = GetComponent<Canvas>();
                }
                return _canvas;
            }
        }

        public bool Visible { get; private set; }

        public virtual void Init()
        {
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            if (canvas != null)
            {
                canvas.enabled = true;
            }
            Visible = true;
        }

        public virtual void Hide()
        {
            if (canvas != null)
            {
                canvas.enabled = false;
            }
            Visible = false;
        }

        public virtual void Focus()
        {
        }
    }
}
