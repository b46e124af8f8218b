/*
 * Shows one pooled notification window per game entity in response to messenger events. The
 * constructor fills a pool of ten windows and registers one style entry per notification type.
 * OnEntityNotification finds the entity's active window by owner, then closes it, restyles and
 * re-shows it, or spawns a new one. Removing an entity hides and despawns its windows, and loading
 * or unloading a level hides every active window and resets the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using SollaVik;
using Zalvivo;
using Zalvivo.UI;
using Zalvivo.Data;

namespace Zalvivo.Managers
{
	public class NotificationManager
	{
		/// <summary>
		/// Its Actives list is the only record of which entities have a window; a window is matched
		/// to an entity through its owner field.
		/// </summary>
		private SollaVik.ObjectPool<GameObject> pool;
		private List<NotificationSettings> settings;
		private CanvasScaler canvasScaler;
		
		private Color red   = new Color(1.000f, 0.314f, 0.314f, 1.0f);
		private Color green = new Color(0.369f, 0.878f, 0.059f, 1.0f);
		
		public NotificationManager(Transform panelRoot, GameObject prefab, CanvasScaler canvasScaler)
		{
			this.canvasScaler = canvasScaler;
					
			// Ten windows are created up front by Fill. When Spawn reports failure, the
			// notification is not shown.
			pool = new SollaVik.ObjectPool<GameObject>(panelRoot, prefab, 10, true);
			pool.Fill();
			// With automatic show/hide turned off, the spawn path activates each object itself.
			pool.SetAutoShowHideGameObjects(false);
					
			if (this.settings == null)
			{
				this.settings = new List<NotificationSettings>();
			}

			//Notification description
			NotificationSettings.Create(this.settings, ns => 
			{
				// Each Create call adds the entry before the lambda fills it in. Several types
				// share an icon or a localization key.
				ns.type  = EntityNotificationType.POWER_SHORTAGE;				
				ns.icon  = SpriteCacher.GetSprite("IconElectricity");
				ns.color = red;
				ns.SetLocalizationKey(2032);
			});
			NotificationSettings.Create(this.settings, ns => 
			{
				ns.type  = EntityNotificationType.BREAKDOWN;
				ns.icon  = SpriteCacher.GetSprite("IconWrench");
				ns.color = red;
				ns.SetLocalizationKey(2033);
			});
			NotificationSettings.Create(this.settings, ns => 
			{
				ns.type  = EntityNotificationType.OVERLOADED;
				ns.icon  = SpriteCacher.GetSprite("IconWrench");
				ns.color = red;
				ns.SetLocalizationKey(2033);
			});
			NotificationSettings.Create(this.settings, ns => 
			{
				ns.type  = EntityNotificationType.UNDER_CONSTRUCTION;				
				ns.icon  = SpriteCacher.GetSprite("IconWorker");
				ns.color = red;
				ns.SetLocalizationKey(2033);
			});
			NotificationSettings.Create(this.settings, ns => 
			{
				ns.type  = EntityNotificationType.NOT_CONNECTED;				
				ns.icon  = SpriteCacher.GetSprite("IconConnect");
				ns.color = red;
				ns.SetLocalizationKey(2034);
			});
			NotificationSettings.Create(this.settings, ns =>
			{				
				ns.type  = EntityNotificationType.HAPPY;				
				ns.icon  = SpriteCacher.GetSprite("IconElectricity");
				ns.color = green;
			});
			NotificationSettings.Create(this.settings, ns => 
			{
				// PRODUCER has an entry with no icon, color or text, so GetSettings finds it and
				// its notifications still open a window with default values.
				ns.type  = EntityNotificationType.PRODUCER;			
			});
		

			Messenger.AddListener<NEntityNotification>(OnEntityNotification);
			Messenger.AddListener<NRemovedEntity>(OnEntityRemoved);			
			Messenger.AddListener<NLevelLoading>(OnLevelLoaded);	
			
			Messenger.AddListener<CUnloadLevel>(OnUnloadLevel);
		}

		/// <summary>
		/// Hide only clears the owner and callback and does not despawn; the despawn is left to
		/// pool.Reset afterwards.
		/// </summary>
		private void OnUnloadLevel(CUnloadLevel msg)
		{
			//Needed to make sure all notifications are hidden from previous levels				
			foreach(var go in pool.Actives)
			{					
				var nw = go.GetComponent<NotificationWindow>();
				nw.OnHide = Hide;
				nw.Hide();
					
			}			
			pool.Reset();
		}

		private void OnLevelLoaded(NLevelLoading msg)
		{
			//Needed to make sure all notifications are hidden from previous levels				
			foreach(var go in pool.Actives)
			{					
				var nw = go.GetComponent<NotificationWindow>();
				nw.OnHide = Hide;
				nw.Hide();
					
			}			
			pool.Reset();
		}
				
		private void OnEntityRemoved(NRemovedEntity msg)
		{
			//A list is used because the notifying list is updated while iterating and that can throw exceptions
			//could have a local copy of the list and iterate, but ill just do this since it's prolly faster.			
			var windows = new List<NotificationWindow>(10);
			// Every active window owned by the removed entity is collected, not just the first one
			// as in OnEntityNotification.
			foreach(var go in pool.Actives)
			{
				var nw = go.GetComponent<NotificationWindow>();

				if (nw.owner == msg.entity)
				{
					windows.Add(nw);
				}
			}
			foreach(var nw in windows)
			{
				nw.OnHide = HideAndDespawn;				
				nw.Hide();
			}
		}
		
		public void HideAndDespawn(NotificationWindow window)
		{
			// Dropping the callback first keeps a later Hide on this reused window from running a
			// stale handler.
			window.OnHide = null;
			pool.Despawn(window.gameObject);
			// The owner is cleared after the despawn so the object matches no entity when it is
			// spawned again.
			window.owner = null;
		}
		public void Hide(NotificationWindow window)
		{
			window.OnHide = null;
			window.owner = null;
		}
		
		private void OnEntityNotification(NEntityNotification notification)
		{
			NotificationWindow window = null;
			// Count is read once because the loop does not change Actives. The first window whose
			// owner matches is taken.
			int count = pool.Actives.Count;
			GameObject go = null;
			//Search for active notification window that contains the owner.
			for (int i = 0; i < count; i++)
			{
				go = pool.Actives[i];
				
				NotificationWindow tempWindow = go.GetComponent<NotificationWindow>();
				if (tempWindow.owner == notification.entity)
				{
					window = tempWindow;
					break;
				}
			}
			
		    //The notification wants it closed
			if (!notification.show && window != null)
			{				
				window.OnHide = HideAndDespawn;
				window.Hide();
				return;
			}

			// This is reached with show false only when no window exists, and then both branches
			// below are skipped. A type with no settings entry is ignored here, but a close
			// request was already handled above.
			NotificationSettings settings = GetSettings(notification.type);
			if (settings == null)
			{
				return;
			}
			
			//The notification is already shown, but wants to change contents.
			if (notification.show && window != null)
			{			
				// Only a type change swaps icon, color and text through Show. ReShow runs either
				// way, so repeating a notification of the same type still re-shows the existing
				// window.
				if (notification.type != window.notificationType)
				{
					window.Show(settings);
				}
				window.ReShow();
				return;
			}
			
			//The notification wants to be shown, but isn't already.
			if (notification.show && window == null)
			{
				go = null;
				if (pool.Spawn(ref go))
				{
					go.SetActive(true);
					window = go.GetComponent<NotificationWindow>();
					// The owner must be set before Show, because later lookups, removal and hides
					// all match against it.
					window.canvasScaler = canvasScaler;
					window.owner        = notification.entity;
			
					window.Show(settings);
					window.ReShow();
				}
			}
		}
		
		private NotificationSettings GetSettings(EntityNotificationType type)
		{
			// A linear scan that returns the first matching entry, or null when the type was never
			// registered.
			var count = settings.Count;
			NotificationSettings s = null;
			
			for (int i = 0; i < count; i++)
			{
				s = settings[i];				
				if (s.type == type)
				{
					return s;
				}
			}
			
			return null;
		}

		public class NotificationSettings
		{
			public Sprite icon;
			public EntityNotificationType type;
			public Color color;

			private int localizationKey;

			public string text
			{
				get; private set;
			}
			
			public static void Create(List<NotificationSettings> list, System.Action<NotificationSettings> callback)
			{
				NotificationSettings settings = new NotificationSettings();
				// The entry is added before the callback runs, so it exists even when the callback
				// sets nothing, as with PRODUCER.
				list.Add(settings);
				callback(settings);
			}

			public void SetLocalizationKey(int key)
			{
				localizationKey = key;
				// text stays null until Loc.Get delivers the string through this callback.
				SollaVik.Loc.Get(localizationKey, delegate(string str) 
				{
					text = str;
				});
			}
		}
		
	}
}
