/*
 * Message describing a modal window with its text, OK and Cancel labels, and a parameterless
 * callback for each button, which stays null unless assigned.
 */
using System;
using UnityEngine;
using Zalvivo;
using Zalvivo.UI;

namespace Zalvivo {
    public class COpenModalWindow : SollaVik.Message {

        public delegate void OnClick();

        public String message;
        public String labelOK;
        public String labelCancel;
        public OnClick OnOK;
        public OnClick OnCancel;
    }
}
