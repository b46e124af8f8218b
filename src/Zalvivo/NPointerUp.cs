using SollaVik;
using UnityEngine;
using UnityEngine.EventSystems;
using Zalvivo;
using Zalvivo.Interfaces;
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// NPointerUp message for input system.
    /// </summary>
    public class NPointerUp : SollaVik.Message {

        /// <summary>
        /// Pointer up with the layer it hit.
        /// </summary>
        public PointerEventData pointerData;
        public LayerName layer;
    }
}
