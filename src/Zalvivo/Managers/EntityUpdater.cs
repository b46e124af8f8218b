/*
 * Each Update call refills a list with every spawned entity from modules.entities and hands each
 * entity to the matching updater for producers, consumers, cables or the SwedenBehaviour type. The
 * checks are independent, so one entity can be handled by several updaters. Weather messages and
 * placement messages push the current weather into producers and consumers through
 * modules.weather. Notify dispatches entity notifications for the updaters it passes itself to.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;
using Zalvivo.Data;
using SollaVik;

namespace Zalvivo.Managers
{
	/// <summary>
	/// Updates grid entries, entity visuals
	/// </summary>
	public class EntityUpdater
	{
		/// <summary>
		/// Scratch list shared by Update and UpdateWeather. GetEntities only appends, so each user
		/// clears it first.
		/// </summary>
		private List<IGameEntityBehaviour> entities;
		
		/// <summary>
		/// A single message object reused by every Notify call, so its fields are overwritten on
		/// each dispatch.
		/// </summary>
		private NEntityNotification notification;
		
		private CableUpdater cables;

		private ProducerUpdater producers;
		
		private ConsumerUpdater consumers;
		
		private SwedenUpdater sweden;

		public EntityUpdater (ModuleRefs modRefs)
		{
			modules = modRefs;
			
			entities = new List<IGameEntityBehaviour>(100);
			notification = new NEntityNotification();
			cables = new CableUpdater(this);
			producers = new ProducerUpdater(this);
			consumers = new ConsumerUpdater(this);
			sweden = new SwedenUpdater(this);
			
			Messenger.AddListener<NWeatherUpdated>(UpdateWeather);
			Messenger.AddListener<NPlacedEntity>(PlacedEntity);
		}
		
		/// <summary>
		/// Newly placed producers and consumers get the current weather at once instead of waiting
		/// for the next weather message.
		/// </summary>
		private void PlacedEntity(NPlacedEntity msg)
		{
			var entity = msg.entity;
			if(entity is IProducer)
				modules.weather.UpdateProducer(entity as IProducer);
			if(entity is IConsumer)
				modules.weather.UpdateConsumer(entity as IConsumer);
		}

		/// <summary>
		/// Run through all entities
		/// </summary>
		public void Update()
		{
			// Without this clear, entities from the previous frame would stay in the list and be
			// updated twice.
			entities.Clear();
			modules.entities.GetEntities<IGameEntityBehaviour>(ref entities);
			
			IGameEntityBehaviour entity = null;
			for (int i = 0, n = entities.Count; i < n; i++)
			{
				entity = entities[i];

				// These are separate ifs, not else-ifs, so an entity that is both a producer and a
				// consumer goes through both updaters.
				if(entity is IProducer)
					producers.Update(entity as IProducer);
				if(entity is IConsumer)
					consumers.Update(entity as IConsumer);
				if(entity is CableBehaviour)
					cables.Update(entity as CableBehaviour);
				if(entity is SwedenBehaviour)
					sweden.Update(entity as SwedenBehaviour);

			}
		}
		
		private void UpdateWeather(NWeatherUpdated msg)
		{
			entities.Clear();
			modules.entities.GetEntities<IGameEntityBehaviour>(ref entities);
			
			foreach(var e in entities)
			{
				if(e is IProducer)
					modules.weather.UpdateProducer(e as IProducer);
				if(e is IConsumer)
					modules.weather.UpdateConsumer(e as IConsumer);
			}
		}

		/// <summary>
		/// Notify an Entity
		/// </summary>
		public void Notify(IGameEntityBehaviour entity, bool show, EntityNotificationType type = EntityNotificationType.NONE)
		{
			notification.entity = entity;
			notification.type = type;
			notification.show = show;
			Messenger.Dispatch(notification);
		}
		
		/// <summary>
		/// Shorthand for hiding of notification
		/// </summary>
		public void HideNotification(IGameEntityBehaviour entity)
		{
			// Hiding sends the type NONE, because only the show flag matters here.
			Notify(entity, false);
		}
		
		/// <summary>
		/// Gets whether the entity is under construction
		/// </summary>
		public bool IsUnderConstruction(IGameEntityBehaviour entity)
		{
			return entity.Data.Tags.HasTag(EntityTags.UNDER_CONSTRUCTION);
		}
		
		/// <summary>
		/// Gets whether the entity is broken
		/// </summary>
		public bool IsBroken(IGameEntityBehaviour entity)
		{
			return entity.Data.Tags.HasTag(EntityTags.BROKEN);
		}
		
		/// <summary>
		/// Local module reference
		/// </summary>
		public ModuleRefs modules { get; private set; }
	}
}
