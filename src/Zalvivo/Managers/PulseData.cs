using System.Collections.Generic;
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;

namespace Zalvivo.Managers
{
    /// <summary>
    /// One pulse walking a line: its object, its mesh (built once by PowerVizItem.CreateMesh) and
    /// where on the line it is.
    /// </summary>
    public class PulseData
    {
        public GameObject pulseGO;
        public Mesh pulseMesh;
        public LinkedListNode<ICircuitEntityBehaviour> currentNode;
        public CableBehaviour currentCable;

        /// <summary>
        /// The line being walked; null while the pulse waits in the pool.
        /// </summary>
        public LineData line;
    }
}
