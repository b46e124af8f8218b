/*
 * Each update copies a producer's actual production into its circuit element, when it has one, and
 * always shows the PRODUCER notification on it.
 */
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Utils;

namespace Zalvivo.Managers
{
	public class ProducerUpdater
	{
		private EntityUpdater entityUpdater;

		public ProducerUpdater(EntityUpdater entityUpdater)
		{
			this.entityUpdater = entityUpdater;
		}

		public void Update(IProducer producer)
		{
			
			if (producer.CircuitElement != null)
			{
				producer.CircuitElement.SetCurrentValue(producer.Data.ActualProduction);
			}
			
			this.entityUpdater.Notify(producer as IGameEntityBehaviour, true, EntityNotificationType.PRODUCER);
		}
	}
}
