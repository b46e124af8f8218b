using SollaVik;
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// NPointerDown message for input system
    /// </summary>
    public class NPointerDown : SollaVik.Message {

        /// <summary>
        /// Pointer down with the layer it hit.
        /// </summary>
        public PointerEventData pointerData;
        public LayerName layer;
    }
}
