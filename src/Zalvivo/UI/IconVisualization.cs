/*
 * Updates a notification icon's progress bar each frame from its entity, according to the
 * notification type. Power shortage shows a consumer's actual consumption as a fraction of its
 * required consumption. Breakdown and construction show the entity's repair job progress. The
 * Color and Sprite setters push values onto the images.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Data;
using Zalvivo.Behaviours.Entities;

namespace Zalvivo.UI {
	public class IconVisualization : MonoBehaviour {

		public Image[] colorObjects;
		public Color Color { set { if(colorObjects.Length>0) foreach(Image c in colorObjects) c.color = value; } }
		public Image icon;
		public Image progressBar;
		public float Progress { set { if (progressBar != null) progressBar.fillAmount = value; } }

		public Sprite Sprite { set { if (icon != null) icon.sprite = value; } }

		public EntityNotificationType type;
		public IGameEntityBehaviour entity;

		void Update () 
		{
			if(entity == null){
				Progress = 0;
				return;
			}
			switch(type)
			{
				case EntityNotificationType.POWER_SHORTAGE:
					Progress = 0;
					float fillAmount = 0;
					// Entities without the consumer tag show an empty bar.
					if(EntityTypeHelper.HasTag(entity.Data.Type,EntityType.CONSUMER))
					{
						if(EntityTypeHelper.HasTag(entity.Data.Type,EntityType.SWEDEN))
						{							
							SwedenBehaviour sweden = entity as SwedenBehaviour;
							// Zero required consumption shows 0 instead of dividing; otherwise 30
							// of 60 gives 0.5.
							fillAmount = (sweden.Data.Consumption==0)?0:(sweden.ActualConsumption / sweden.Data.Consumption);
						} 
						else 
						{							
							IConsumer consumer = entity as IConsumer;
							fillAmount = (consumer.Data.Consumption==0)?0:((consumer.ActualConsumption)/(consumer.Data.Consumption));
						}
					}				
					Progress = fillAmount;
					break;
				case EntityNotificationType.BREAKDOWN:
				case EntityNotificationType.UNDER_CONSTRUCTION:
					RepairJob job = EntityRepairer.GetRepairJob(entity);
					// No repair job found leaves the bar empty and logs an error.
					if(job == null)
					{
						Progress = 0;
						D.Err("Could not find any repair jobs for "+entity+". Maybe missing enough workers?");
					}
					else
					{
						Progress = job.progress;
					}
					break;
			}
		}
	}
}
