/*
 * Message holding a single hide flag, which its only constructor requires as an argument.
 */
using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Toggle UI message.
    /// </summary>
    public class CToggleUI : SollaVik.Message {

        public bool hide;

        public CToggleUI(bool hide) {
            this.hide = hide;
        }
    }
}
