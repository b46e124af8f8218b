using UnityEngine;
using UnityEngine.UI;
using Zalvivo.Data;
using SollaVik;

namespace Zalvivo.UI {
    /// <summary>
    /// One cable size button; a click makes its size the one to build. CableSizeButtons shows and
    /// hides it and reads its active state.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class SetCableSizeButton : MonoBehaviour {

        public EntityType size;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        void OnClick()
        {
            Messenger.Dispatch(new NGUIButtonClick());
            Messenger.Dispatch(new CSetEntityBuildSize { size = size });
        }
    }
}
