using Zalvivo.Sim;

namespace Zalvivo.Interfaces
{
    /// <summary>
    /// The data of an entity that takes part in the circuit.
    /// </summary>
    public interface ICircuitEntityDefinition : IGameEntityDefinition
    {
        bool On { get; set; }

        bool Locked { get; set; }

        Point VirtualCoord { get; set; }

        /// <summary>
        /// Connection slots, where Point.zero marks an empty one.
        /// </summary>
        Point[] Connections { get; }
    }
}
