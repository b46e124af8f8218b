/*
 * Keeps each cable's overload state up to date every frame. Update sets or clears the cable's
 * not-connected notification. It then moves the cable's LoadTension toward overload by comparing
 * Current with maxCapacity, and announces any real change in tension. When tension reaches 1 it
 * marks the cable OVERLOADED and resets the tension. A connection message clears OVERLOADED and
 * switches on the connected cable and its cable neighbours. The last break-down time is shared by
 * every cable passed to one instance, so across all of them at most one break-down fires per 0.1
 * seconds of hyper time.
 */
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Utils;
using UnityEngine;

namespace Zalvivo.Managers
{
	public class CableUpdater
	{
		/// <summary>
		/// Hyper time of the latest break-down on any cable; it starts at 0, so the first check
		/// compares against time zero.
		/// </summary>
		private float lastBreakDownTime;
		private EntityUpdater entityUpdater;
		private bool isSelected;
		
		public CableUpdater(EntityUpdater entityUpdater)
		{
			this.entityUpdater = entityUpdater;
			this.lastBreakDownTime = 0;

			SollaVik.Messenger.AddListener<NEntityConnected> (OnConnected);
		}

		private void OnConnected(NEntityConnected msg) {
			ToggleOn (msg.entity);
			foreach (ICircuitEntityBehaviour neighbor in msg.neighbours) {
				ToggleOn (neighbor); 
			}
		}

		/// <summary>
		/// Only entities whose type carries the CABLE tag are changed; non-cable neighbours from a
		/// connection message are left as they are.
		/// </summary>
		private void ToggleOn(ICircuitEntityBehaviour entity) {
			if (EntityTypeHelper.HasTag (entity.Data.Type, EntityType.CABLE)) {
				entity.Data.Tags = TagsUtil.RemoveTag (entity.Data.Tags, EntityTags.OVERLOADED);
				entity.Data.On = true; 
			}
		}
		
		/// <summary>
		/// Update the cable's tension value and possibly break down if it is overloaded.
		/// </summary>
		public void Update(CableBehaviour cable)
		{
			this.isSelected = EntitySelector.CurrentlySelected == cable;

			// A cable with fewer than two connections shows NOT_CONNECTED unless it is selected or
			// under construction; otherwise the notification is cleared, except on broken or
			// under-construction cables, whose notifications are left alone.
			if (!this.isSelected && cable.Data.ConnectionCount < 2 && !TagsUtil.HasTag(cable.Data.Tags, EntityTags.UNDER_CONSTRUCTION))
			{
				this.entityUpdater.Notify(cable, true, EntityNotificationType.NOT_CONNECTED);
			}
			else if (!TagsUtil.HasTag(cable.Data.Tags, EntityTags.BROKEN) &&
			         !TagsUtil.HasTag(cable.Data.Tags, EntityTags.UNDER_CONSTRUCTION))
			{
				this.entityUpdater.Notify(cable, false, EntityNotificationType.NONE);
			}
			
			if(!cable.Data.On)
				return;
			
			
			ValueTension cableTension = cable.LoadTension;
			float oldTensionValue = cableTension;
			
			// The duration passed is the cable's overloadDuration (at least 0.001) while Current
			// is at or above maxCapacity, and 0.001 otherwise.
			cableTension.GreaterThanOverTime(cable.Current, cable.Data.maxCapacity, cable.Data.maxCapacity + 5f,
			cable.Current >= cable.Data.maxCapacity ? Mathf.Max(cable.Data.overloadDuration, 0.001f) : 0.001f);

			float newTensionValue = cableTension;

			// The 0.001 threshold keeps NTensionUpdated from being sent for float noise on every
			// frame.
			if (System.Math.Abs(oldTensionValue - newTensionValue) > 0.001f)
			{
				SollaVik.Messenger.Dispatch(new NTensionUpdated()
                {
                    cable = cable, 
                    oldvalue = oldTensionValue, 
                    newvalue = newTensionValue
                });
			}
			
			
			if (cableTension < 1)
				return;
			
			if (SollaVik.HyperTime.time - this.lastBreakDownTime <= 0.1f) //only break down once per 0.1 sec
				return;

			this.lastBreakDownTime = SollaVik.HyperTime.time;
			
			SollaVik.Messenger.Dispatch(new NOverloadedEntity(){ entity = cable});
			
			cable.Data.Tags = TagsUtil.AddTag(cable.Data.Tags, EntityTags.OVERLOADED);
			
			// Resetting to 0.01 rather than 0 keeps the tension above zero, which
			// ScoreManager.OverloadedLines still counts as a loaded line.
			cable.LoadTension = (ValueTension)0.01f;
		}
	}
}
