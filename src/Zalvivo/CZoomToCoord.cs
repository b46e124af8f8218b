/*
 * Message carrying a grid point and the camera zoom level to use.
 */
using UnityEngine;
using Zalvivo.Sim;
using Zalvivo.Data;

namespace Zalvivo {
    public class CZoomToCoord : SollaVik.Message {

        public Point coord;
        public CameraZoomLevel zoomLevel;
    }
}
