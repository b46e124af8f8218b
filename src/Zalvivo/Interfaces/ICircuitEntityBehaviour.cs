using System.Collections.Generic;
using UnityEngine;
using Zalvivo.Managers;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Interfaces
{
    /// <summary>
    /// An entity that takes part in the circuit: it connects to its neighbours and carries wires.
    /// </summary>
    public interface ICircuitEntityBehaviour : IGameEntityBehaviour
    {
        new ICircuitEntityDefinition Data { get; }

        CircuitElement CircuitElement { get; }

        List<ICircuitEntityBehaviour> Connections { get; }

        DummyGround Ground { get; set; }

        bool isConnected { get; set; }

        bool isDisrupted { get; set; }

        /// <summary>
        /// The line of a cable. Other entities have Lines instead.
        /// </summary>
        LineData Line { get; set; }

        /// <summary>
        /// The lines of a node, one per side N, E, S, W. Cables have Line instead.
        /// </summary>
        List<LineData> Lines { get; set; }

        PowerVizItem vizItem { get; set; }

        Transform WireHolder { get; }

        List<Transform> WirePoints { get; }

        List<GameObject> Wires { get; set; }
    }
}
