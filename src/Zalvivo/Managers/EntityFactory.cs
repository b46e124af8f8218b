/*
 * Sets up a GameObject for an entity definition. The base type selects one setup that adds or
 * reuses the matching behaviour and hands it the definition. Every non-null definition also gets
 * the Entities layer and a small box collider, even when no setup is registered for its type.
 */
namespace Zalvivo.Managers {
	using System.Collections.Generic;
	using UnityEngine;
	using Zalvivo.Interfaces;
	using Zalvivo.Data;
    using Zalvivo.Behaviours.Entities;
	using SollaVik;
	using System;

	public class EntityFactory {
		
		private Dictionary<EntityType, Action<GameObject, IGameEntityDefinition>> setups;

		public EntityFactory() {
			setups = new Dictionary<EntityType, Action<GameObject, IGameEntityDefinition>>();
			setups.Add(EntityType.CABLE, SetupCable);
			setups.Add(EntityType.CONSUMER, SetupConsumer);
			setups.Add(EntityType.PRODUCER, SetupProducer);
			setups.Add(EntityType.TRANSFORMER, SetupTransformer);
			setups.Add(EntityType.SWEDEN, SetupSweden);
		}

		public void SetupInstance(IGameEntityDefinition definition, GameObject go) {
			if (definition == null) return;

			EntityType baseType = EntityTypeHelper.GetBaseType(definition.Type);
			
			// When the SWEDEN tag is found on the base type, the Sweden setup takes precedence
			// over the base type's own setup.
			if (EntityTypeHelper.HasTag(baseType, EntityType.SWEDEN)) {
				baseType = EntityType.SWEDEN;
			}

			Action<GameObject, IGameEntityDefinition> setup;
			if(setups.TryGetValue(baseType, out setup)) {
				setup(go,definition);
			}

			go.layer = LayerMask.NameToLayer("Entities");
			// An existing collider is reused and resized to 1 by 0.2 by 1, centred 0.1 up, so it
			// spans local y from 0 to 0.2.
			this.AddComponent<BoxCollider>(go, AdjustBoxCollider);
		}

		private void AdjustBoxCollider(BoxCollider bc) {
			bc.center = new Vector3(0,0.1f,0);
			bc.size = new Vector3(1,.2f,1);
		}

		private void SetupCable(GameObject go, IGameEntityDefinition definition) {
			var cable = AddComponent<CableBehaviour>(go);
			// The cast throws InvalidCastException if the definition's class does not match its
			// base type.
			cable.Data = (CableDefinition)definition;

			// Each setup assigns a fresh ValueTension, which replaces the previous one on a reused
			// component.
			cable.LoadTension = new ValueTension();
		}

		private void SetupConsumer(GameObject go, IGameEntityDefinition definition) {
			var consumer = AddComponent<ConsumerBehaviour>(go);
			consumer.Data = (ConsumerDefinition)definition;
		}

		private void SetupProducer(GameObject go, IGameEntityDefinition definition) {
			var producer = AddComponent<ProducerBehaviour>(go);
			producer.Data = (ProducerDefinition)definition;

			producer.ProductionTension = new ValueTension();
		}

        private void SetupTransformer(GameObject go, IGameEntityDefinition definition) {
           	var transformer = this.AddComponent<TransformerBehaviour>(go);
			transformer.Data = (TransformerDefinition)definition;
        }

		private void SetupSweden(GameObject go, IGameEntityDefinition definition) {
			var sweden = this.AddComponent<SwedenBehaviour>(go);
			sweden.Data = (SwedenDefinition)definition;
		}

		/// <summary>
		/// Reuses an existing T, so running setup again does not add duplicate components.
		/// </summary>
		private T AddComponent<T>(GameObject instance, Action<T> callback = null) where T : Component {
			T comp = instance.GetComponent<T>();
			if (comp == null) {
				comp = instance.AddComponent<T>();
			}

			if (callback != null) {
				callback(comp);
			}
			return comp;
		}
	}
}
