/*
 * Updates a consumer each frame while it is switched on. It pushes the demanded consumption into
 * the consumer's circuit element and advances its ConsumptionTension by the gap between actual and
 * demanded consumption. It then dispatches a reused happiness message and sets or clears a
 * power-shortage notification.
 */
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;
using Zalvivo.Utils;

namespace Zalvivo.Managers
{
	public class ConsumerUpdater
	{
		private EntityUpdater entityUpdater;
		/// <summary>
		/// One message instance is reused for every consumer and every call, so its fields are
		/// overwritten on each dispatch.
		/// </summary>
		private NConsumerHappynessChanged happyness;
		
		public ConsumerUpdater(EntityUpdater entityUpdater)
		{
			this.entityUpdater = entityUpdater;
			this.happyness = new NConsumerHappynessChanged();
		}
		
		public void Update(IConsumer consumer)
		{
			if (!consumer.Data.On)
				return;

			consumer.CircuitElement.NominalPower = consumer.Data.Consumption;

			consumer.ConsumptionTension.Difference(consumer.ActualConsumption, consumer.Data.Consumption, 1);

			happyness.entity = consumer;
			
			// Happiness is the supplied share of demand, clamped to 0..1; for example, 30 supplied
			// of 40 demanded gives 0.75, and zero demand gives 0 instead of dividing by zero.
			happyness.value = consumer.Data.Consumption == 0 
				                  ? 0f 
				                  : Mathf.Clamp01(consumer.ActualConsumption / consumer.Data.Consumption);

			SollaVik.Messenger.Dispatch(happyness);
			
			if (consumer.ConsumptionTension >= 1 && (consumer.Data.Consumption - consumer.ActualConsumption) > 0.0f)
			{
				this.entityUpdater.Notify(consumer as IGameEntityBehaviour, true,
					EntityNotificationType.POWER_SHORTAGE);
			}
			else if ((consumer as IGameEntityBehaviour).Notification == null || 
			         (consumer as IGameEntityBehaviour).Notification.notificationType == EntityNotificationType.POWER_SHORTAGE)
			{
				this.entityUpdater.Notify(consumer as IGameEntityBehaviour, false,
					EntityNotificationType.NONE);
			}
		}
	}
}
