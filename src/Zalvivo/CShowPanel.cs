/*
 * Message pairing pointer event data with a UIPanelType, both supplied to the constructor and
 * stored as given.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.UI;

namespace Zalvivo {
    public class CShowPanel : SollaVik.Message {

        public PointerEventData pointerData;
        public UIPanelType panelType;

        public CShowPanel(PointerEventData pointerData, UIPanelType panelType) {
            this.pointerData = pointerData;
            this.panelType = panelType;
        }
    }
}
