/*
 * Shows a shared modal dialog whenever a COpenModalWindow message arrives, filling its text and
 * button labels from the message and keeping its OK and Cancel callbacks. Either button hides the
 * window, then clears and runs only its own callback.
 */
using SollaVik;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvivo.UI
{
    public class ModalWindow : UIPanel
    {
        public Text message;
        public Button btnOK;
        public Text labelBtnOK;
        public Button btnCancel;
        public Text labelBtnCancel;

        private COpenModalWindow.OnClick onOKCallback;
        private COpenModalWindow.OnClick onCancelCallback;
        
        
        void Awake()
        {
            type = UIPanelType.MODAL_WINDOW;
            // Sorting order 100 draws the modal above canvases with a lower order.
            canvas.sortingOrder = 100;

            btnOK.onClick.AddListener(OnClickOK);
            btnCancel.onClick.AddListener(OnClickCancel);
            
            Messenger.AddListener<COpenModalWindow>(OnOpenModal);
        }


        void OnOpenModal(COpenModalWindow msg)
        {
            Show();
            message.text = msg.message;
            labelBtnOK.text = msg.labelOK;
            labelBtnCancel.text = msg.labelCancel;

            onOKCallback = msg.OnOK;
            onCancelCallback = msg.OnCancel;
        }


        void OnClickOK()
        {
            Hide();
            COpenModalWindow.OnClick callback = onOKCallback;
            // Cleared before use so one callback cannot fire twice, and a modal the callback opens
            // keeps its own.
            onOKCallback = null;
            if (callback != null) callback();
        }


        void OnClickCancel()
        {
            Hide();
            COpenModalWindow.OnClick callback = onCancelCallback;
            // Cleared before the call, as in OnClickOK.
            onCancelCallback = null;
            if (callback != null) callback();
        }
    }
}
