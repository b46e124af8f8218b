/*
 * Narrows a circuit entity's Data to ProducerDefinition and its CircuitElement to a Current
 * source, hiding the base members.
 */
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Interfaces
{
    public interface IProducer : ICircuitEntityBehaviour
    {
        new ProducerDefinition Data { get; }

        new Current CircuitElement { get; set; }

        float Hz { get; }

        ValueTension ProductionTension { get; }

        Transform AudioHolder { get; }
    }
}
