/*
 * Handles entities tagged SWEDEN. On spawn, one whose base type is SWEDEN also gets the PRODUCER
 * tag; on removal, its type is reset to plain SWEDEN. Each update of a switched-on one feeds its
 * producer element with actual production when it carries PRODUCER, and its consumer element with
 * demanded consumption when it carries CONSUMER. It then sends a single notification, where a
 * power shortage wins over the producer notice and neither leaves it hidden.
 */
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Utils;

namespace Zalvivo.Managers
{
	public class SwedenUpdater
	{
		private EntityUpdater entityUpdater;
		
		public SwedenUpdater(EntityUpdater entityUpdater)
		{
			this.entityUpdater = entityUpdater;
			
			SollaVik.Messenger.AddListener<NSpawnedEntity>(OnSpawnedEntity);
			SollaVik.Messenger.AddListener<NRemovedEntity>(OnRemovedEntity);

		}

		private void OnRemovedEntity(NRemovedEntity msg)
		{
			if(!EntityTypeHelper.HasTag(msg.entity.Data.Type, EntityType.SWEDEN))
				return;

			(msg.entity as SwedenBehaviour).Data.Type = EntityType.SWEDEN;
		}
		
		private void OnSpawnedEntity(NSpawnedEntity msg)
		{
			if(!EntityTypeHelper.HasTag(msg.entity.Data.Type, EntityType.SWEDEN))
				return;

			SwedenDefinition definition = msg.entity.Data as SwedenDefinition;

			// Only a definition whose base type is plain SWEDEN gets the PRODUCER flag added
			// alongside it.
			if (EntityTypeHelper.GetBaseType(definition.Type) == EntityType.SWEDEN) {
				definition.Type = EntityType.SWEDEN | EntityType.PRODUCER;
			}
		}
		
		public void Update(SwedenBehaviour sweden)
		{
			if (!sweden.Data.On)
				return;
			
			
			SwedenDefinition sData = sweden.Data;
			EntityNotificationType notificationType = EntityNotificationType.NONE;
			bool show = false;
			
			if (EntityTypeHelper.HasTag(sData.Type, EntityType.PRODUCER))
			{
				sweden.CircuitElmProd.SetCurrentValue(sData.ActualProduction);
				notificationType = EntityNotificationType.PRODUCER;
				show = true;
			}
			
			if (EntityTypeHelper.HasTag(sData.Type, EntityType.CONSUMER))
			{
				sweden.CircuitElmCons.NominalPower = sData.Consumption;
				
				// Because the consumer check runs second, a shortage replaces the producer
				// notification set above.
				if ((sData.Consumption - sweden.ActualConsumption) > 0.0f)
				{
					show = true;
					notificationType = EntityNotificationType.POWER_SHORTAGE;
				}
			}
			
			this.entityUpdater.Notify(sweden, show, notificationType);
		}
	}
}
