/*
 * A circuit entity that consumes power through a ResistorPower element.
 */
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Interfaces
{
    public interface IConsumer : ICircuitEntityBehaviour
    {
        /// <summary>
        /// Hides the base Data and CircuitElement with narrower, consumer-specific types.
        /// </summary>
        new ConsumerDefinition Data { get; }

        new ResistorPower CircuitElement { get; set; }

        float ActualConsumption { get; }

        ValueTension ConsumptionTension { get; }

        Transform AudioHolder { get; }
    }
}
