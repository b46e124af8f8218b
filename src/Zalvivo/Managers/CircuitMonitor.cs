using System.Collections.Generic;
using SollaVik;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using Zalvivo.Sim.Elements;
using UnityEngine;

namespace Zalvivo.Managers
{
	public class CircuitCollection : List<CircuitData>
	{
	}

	/// <summary>
	/// The entities of one circuit, plus totals that UpdateCircuits recomputes from switched-on
	/// entities only.
	/// </summary>
	public class CircuitData : List<ICircuitEntityBehaviour>
	{
		public int consumers;
		public int producers;
		public float consumption;
		public float production;
		public float Hz;
	}

	public class CircuitMonitor
	{
		private CircuitCollection circuitCache;
		private ModuleRefs _modules;
		/// <summary>
		/// The same message instance is dispatched on every update.
		/// </summary>
		private NCircuitsUpdated updated;

		public CircuitMonitor(ModuleRefs modules)
		{
			_modules = modules;

			Messenger.AddListener<NProductionChanged>(msg => { ProdConsChanged(); });
			Messenger.AddListener<NConsumptionChanged>(msg => { ProdConsChanged(); });
			Messenger.AddListener<NCircuitChanged>(CircuitChanged);

			circuitCache = new CircuitCollection();
			updated = new NCircuitsUpdated();
		}

		/// <summary>
		/// The order matters: the cache is rebuilt before the totals, and UpdateProducers reads the
		/// production and consumption totals.
		/// </summary>
		void CircuitChanged(Message msg)
		{
			UpdateCache();
			UpdateCircuits();
			UpdateProducers();

			Messenger.Dispatch(updated);
		}

		void ProdConsChanged()
		{
			UpdateCircuits();
			UpdateProducers();
			Messenger.Dispatch(updated);
		}

		private void UpdateCache()
		{
			List<List<CircuitElement>> circuits = _modules.simulator.Circuit.GetCircuits();
			circuitCache.Clear();

			List<ICircuitEntityBehaviour> copy = new List<ICircuitEntityBehaviour>();
			_modules.entities.GetEntities(ref copy);
			foreach (List<CircuitElement> elements in circuits)
			{
				// Entities claimed by an earlier circuit were removed from copy, so each entity
				// ends up in at most one circuit. The backward walk keeps RemoveAt(i) from
				// skipping entries. A circuit whose elements match no entity is still added,
				// empty.
				CircuitData circuit = new CircuitData();
				// Iterate backwards across the list of entitites to avoid walking through
				// the whole list on each iteration
				for (int i = copy.Count - 1; i >= 0; i--)
				{
					// The entity in question
					ICircuitEntityBehaviour circuitEntity = copy[i];
					// Walk the list of elements to see if it's a member of this circuit
					foreach (CircuitElement element in _modules.simulator.Circuit.GetElements(circuitEntity.Data.VirtualCoord))
					{
						// Element is not a member of this circuit
						if (!elements.Contains(element))
						{
							continue;
						}
						// Entity is not in circuit, so include it
						if (!circuit.Contains(circuitEntity))
						{
							circuit.Add(circuitEntity);
						}
						// Remove entity from consideration since it for sure is in a circuit now
						// Since there may be more then one sim element for an entity we might as well remove it
						// in case of remote possibility
						copy.RemoveAt(i);
						// Break out of inner loop. No need to check the rest of the elements.
						break;
					}
				}
				circuitCache.Add(circuit);
			}
		}

		void UpdateProducers()
		{
			foreach (CircuitData circuit in circuitCache)
			{
				// Go through all entities and set their actual production
				foreach (ICircuitEntityBehaviour entity in circuit)
				{
					// For example, production 100 and consumption 50 gives 0.5, so a 40-unit
					// producer shows 20. Consumption 150 gives 1.5, and 60 is clamped to 40. Zero
					// production gives 0.
					float relativeConsumption = circuit.production == 0f ? 0f : circuit.consumption / circuit.production;
					switch (EntityTypeHelper.GetBaseType(entity.Data.Type))
					{
						case EntityType.PRODUCER:
							IProducer producer = entity as IProducer;

							// What to display, the production is larger or equal to consumption
							// or there is a shortage of production
							float productionActual = Mathf.Clamp(producer.Data.Production * relativeConsumption,
								0f, producer.Data.Production);

							// But the production cant exceed the consumption
							producer.Data.ActualProduction = Mathf.Clamp(productionActual, 0f, circuit.consumption);
							break;

						case EntityType.PRODUCER | EntityType.SWEDEN:
							SwedenBehaviour sweden = entity as SwedenBehaviour;

							// What to display, the production is larger or equal to consumption
							// or there is a shortage of production
							float productionSweden = Mathf.Clamp(sweden.Data.Production * relativeConsumption,
								0f, sweden.Data.Production);

							// But the production cant exceed the consumption
							sweden.Data.ActualProduction = Mathf.Clamp(productionSweden, 0f, circuit.consumption);
							break;
					}
				}
			}
		}

		private void UpdateCircuits()
		{
			foreach (CircuitData circuit in circuitCache)
			{
				circuit.production = 0f;
				circuit.producers = 0;
				circuit.consumers = 0;
				circuit.consumption = 0f;

				foreach (ICircuitEntityBehaviour entity in circuit)
				{
					// Dont include off entities in the circuit
					if (!entity.Data.On)
					{
						continue;
					}

					// This is null for non-Sweden entities. It is only dereferenced in the SWEDEN
					// cases.
					SwedenBehaviour sweden = entity as SwedenBehaviour;

					switch (EntityTypeHelper.GetBaseType(entity.Data.Type))
					{
						case EntityType.CONSUMER:
							circuit.consumers++;
							circuit.consumption += (entity.Data as ConsumerDefinition).Consumption;
							break;

						case EntityType.PRODUCER:
							circuit.producers++;
							circuit.production += (entity as IProducer).Data.Production;
							break;

						case EntityType.PRODUCER | EntityType.SWEDEN:
							// A Sweden entity counts towards the totals only while its percentage
							// is above zero.
							if (sweden.Data.ProductionPercentage > 0f)
							{
								circuit.producers++;
								circuit.production += sweden.Data.Production;
							}
							break;

						case EntityType.CONSUMER | EntityType.SWEDEN:
							if (sweden.Data.ConsumptionPercentage > 0f)
							{
								circuit.consumers++;
								circuit.consumption += sweden.Data.Consumption;
							}
							break;
					}
				}

				circuit.Hz = HzMonitor.CalculateHz(circuit.production, circuit.consumption);
			}
		}

		/// <summary>
		/// Returns the live cache, which is cleared and refilled in place on each NCircuitChanged.
		/// </summary>
		public CircuitCollection GetCircuits()
		{
			return circuitCache;
		}

		/// <summary>
		/// Linear search. Returns null when the entity is in no circuit.
		/// </summary>
		public CircuitData GetCircuit(ICircuitEntityBehaviour entity)
		{
			int count = circuitCache.Count;
			for (int i = 0; i < count; i++)
			{
				CircuitData circuit = circuitCache[i];
				if (circuit.Contains(entity))
				{
					return circuit;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns all cirtcuits that include at least one producer or one consumer
		/// </summary>
		/// <returns></returns>
		public CircuitCollection GetValidCircuits()
		{
			// Make a copy of circuit list
			CircuitCollection circuitCopy = new CircuitCollection();
			circuitCopy.AddRange(GetCircuits());

			// Walks backwards so RemoveAt does not skip circuits. Only the list is copied; the
			// CircuitData objects are shared with the cache.
			for (int i = circuitCopy.Count - 1; i >= 0; i--)
			{
				bool valid = false;
				foreach (ICircuitEntityBehaviour entity in circuitCopy[i])
				{
					// The On state is ignored here, so a circuit counts as valid even if all its
					// producers and consumers are off.
					if (EntityTypeHelper.IsType(entity.Data.Type, EntityType.CONSUMER) || EntityTypeHelper.IsType(entity.Data.Type, EntityType.PRODUCER))
					{
						// at least one type is producer or consumer
						valid = true;
						break;
					}
				}
				if (!valid)
				{
					circuitCopy.RemoveAt(i);
				}
			}
			return circuitCopy;
		}
	}
}
