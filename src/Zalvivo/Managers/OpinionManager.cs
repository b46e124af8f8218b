/*
 * Shows short random opinion lines in consumer notification windows after the player has been
 * idle. A countdown driven by the level's update hook sets shouldShow after two seconds without
 * activity, then restarts at ten seconds. Selection, camera, production, placement and removal
 * events push the countdown back up and close the tracked opinion. When a consumer's notification
 * is shown and shouldShow is set, a negative line is written for POWER_SHORTAGE and a positive one
 * for HAPPY, and the owning entity is tracked until its notification closes. The notification
 * listeners and the update hook are attached only for levels whose data enables opinions.
 */
using UnityEngine;

using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Behaviours.Entities;

using Zalvivo;
using Zalvivo.UI;

namespace Zalvivo.Managers
{
	public class OpinionManager
	{
		/// <summary>
		/// Seconds of quiet before an opinion may appear. ResetInactive also raises the timer to at
		/// least this value.
		/// </summary>
		private const float inactiveTime = 2.0f;
		private const float intervalTime = 10.0f;
		
		private ModuleRefs _modules;
		private float timer;
		private IGameEntityBehaviour currentBehaviour;
		private EntityNotificationType currentType;
		/// <summary>
		/// Records whether this level subscribed, so that unloading removes listeners only when
		/// they were added.
		/// </summary>
		private bool opinionsActive;		
		private static OpinionManager instance;
		
		private string[] negativeOpinions;
		private string[] positiveOpinions;
		/// <summary>
		/// Set by Update when the countdown ends and cleared by ActivatePopup, so each time it is
		/// set at most one opinion is written.
		/// </summary>
		private bool shouldShow;
		
		public OpinionManager(ModuleRefs modules)
		{
			// Each slot is filled by its own Loc.Get callback and stays null until its string
			// arrives. The nine negative keys fill slots 0 to 8, and the six positive keys fill
			// slots 0 to 5 below.
			negativeOpinions = new string[9];
			SollaVik.Loc.Get(2017, delegate(string str) 
			{
				negativeOpinions[0] = str;
			});
			SollaVik.Loc.Get(2018, delegate(string str) 
			{
				negativeOpinions[1] = str;
			});
			SollaVik.Loc.Get(2019, delegate(string str) 
			{
				negativeOpinions[2] = str;
			});
			SollaVik.Loc.Get(2020, delegate(string str) 
			{
				negativeOpinions[3] = str;
			});
			SollaVik.Loc.Get(2021, delegate(string str) 
			{
				negativeOpinions[4] = str;
			});
			SollaVik.Loc.Get(2022, delegate(string str) 
			{
				negativeOpinions[5] = str;
			});
			SollaVik.Loc.Get(2023, delegate(string str) 
			{
				negativeOpinions[6] = str;
			});
			SollaVik.Loc.Get(2024, delegate(string str) 
			{
				negativeOpinions[7] = str;
			});
			SollaVik.Loc.Get(2025, delegate(string str) 
			{
				negativeOpinions[8] = str;
			});
			
			
			positiveOpinions = new string[6];
			SollaVik.Loc.Get(2026, delegate(string str) 
			{
				positiveOpinions[0] = str;
			});
			SollaVik.Loc.Get(2027, delegate(string str) 
			{
				positiveOpinions[1] = str;
			});
			SollaVik.Loc.Get(2028, delegate(string str) 
			{
				positiveOpinions[2] = str;
			});
			SollaVik.Loc.Get(2029, delegate(string str) 
			{
				positiveOpinions[3] = str;
			});	
			SollaVik.Loc.Get(2030, delegate(string str) 
			{
				positiveOpinions[4] = str;
			});	
			SollaVik.Loc.Get(2031, delegate(string str) 
			{
				positiveOpinions[5] = str;
			});	
			
			this._modules = modules;			
			
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NLevelBeforeUnloading>(OnLevelUnloading);
			
			// Each of these events counts as player activity.
			Messenger.AddListener<NSelectedEntity>((NSelectedEntity msg) => 
			{
				ResetInactive();
			});
			Messenger.AddListener<NCameraPositionChange>((NCameraPositionChange msg) => 
			{
				ResetInactive();
			});
			Messenger.AddListener<NCameraZoomChange>((NCameraZoomChange msg) => 
			{
				ResetInactive();
			});
			Messenger.AddListener<NProductionChanged>((NProductionChanged msg) => 
			{
				ResetInactive();
			});	
			Messenger.AddListener<NPlacedEntity>((NPlacedEntity msg) => 
			{
				ResetInactive();
			});	
			Messenger.AddListener<NRemovedEntity>((NRemovedEntity msg) => 
			{
				ResetInactive();
			});
		}

		//Make singleton
		public static void Init(ModuleRefs modules)
		{
			// Only the first Init creates the manager; later calls keep the existing instance and
			// ignore their modules argument.
			if (instance != null)
			{
				return;
			}
			instance = new OpinionManager(modules);
		}
		
 		private void OnNotificationClose(NNotificationClose msg)
		{
			if (msg.entity != currentBehaviour)
			{
				return;
			}
			if (currentBehaviour == null)
			{
				return;
			}
			// A close for another type than the current opinion leaves the tracked entity in place.
			if (currentType != msg.type)
			{
				return;
			}			
			
			// Unlinks the window from the entity and clears the tracking, so the next popup starts
			// fresh.
			currentBehaviour.Notification = null;
			currentBehaviour = null;
			currentType = EntityNotificationType.NONE;
		}
		
		
		private void OnNotification(NNotificationShow msg)
		{
			var currentlySelected = EntitySelector.CurrentlySelected;
			//Only opinions matters, but also if they hover themselves and are a consumer - they are not not happy.
			if (!shouldShow || (currentlySelected != null && currentlySelected.Data.Type.HasTag(EntityType.CONSUMER)))
			{
				if (msg.entity != currentBehaviour)
				{
					return;
				}
				if (currentBehaviour == null)
				{
					return;
				}
				if (currentType == msg.type)
				{
					return;
				}		
				
				// While opinions are suppressed, a notification of a different type for the
				// tracked entity closes its opinion window. Repeats of the same type leave it
				// open.
				currentBehaviour.Notification.Close();
				return;
			}
			
			// Only entities whose base type is CONSUMER get opinions.
			if (msg.entity.Data.Type.GetBaseType() != EntityType.CONSUMER)
			{
				return;
			}
			
			if (msg.type == EntityNotificationType.POWER_SHORTAGE)
			{
				// A power shortage on a circuit whose Hz status is Balanced gets no complaint.
				// When no circuit is found, the complaint goes ahead.
				CircuitData circuitData = _modules.circuitMonitor.GetCircuit((ICircuitEntityBehaviour)msg.entity);
				if (circuitData != null)
				{
					if (HzMonitor.GetStatus(circuitData.Hz) == HzMonitor.HzBalanceStatus.Balanced)
					{
						return;
					}
				}
			}
			
			switch (msg.type)
			{
				case EntityNotificationType.POWER_SHORTAGE:
					ActivatePopup(msg.window, false);
					break;
				case EntityNotificationType.HAPPY:
					ActivatePopup(msg.window, true);
					break;
			}
			
			// currentType is recorded for every consumer notification that passes the checks
			// above, including types that opened no popup.
			currentType = msg.type;
		}
		
		private void OnLevelLoaded(NLevelLoaded msg)
		{
			// Read for each level, so the manager can be active in one level and idle in the next.
			opinionsActive = msg.level.levelData.showOpinions;
			if (!opinionsActive)
			{
				return;
			}
			
			Messenger.AddListener<NNotificationShow>(OnNotification);
			
			Messenger.AddListener<NNotificationClose>(OnNotificationClose);
			
			_modules.level.OnUpdate += Update;

			// The first opinion of a level waits the full inactive time, and any shouldShow left
			// over from the previous level is cleared.
			timer = inactiveTime;
			
			shouldShow = false;
		}

		private void OnLevelUnloading(NLevelBeforeUnloading msg)
		{
			if (!opinionsActive)
			{
				return;
			}
			
			// Mirrors OnLevelLoaded. Without it, the handlers and the update hook would stay
			// attached after the level is gone.
			Messenger.RemoveListener<NNotificationShow>(OnNotification);
			Messenger.RemoveListener<NNotificationClose>(OnNotificationClose);
			_modules.level.OnUpdate -= Update;
		}
		
		private void Update()
		{
			// Example: a timer at 0.3 with a delta of 0.5 reaches -0.2, sets shouldShow and
			// restarts at 10. The overshoot is not carried over.
			timer -= SollaVik.HyperTime.deltaTime;
			if (timer <= 0)
			{
				shouldShow = true;
				timer = intervalTime;				
			}
		}
		
		private void ResetInactive()
		{			
			// Keeps the larger value, so activity never shortens a running wait. A timer at 0.5
			// becomes 2, and one at 7 stays 7.
			timer = timer > inactiveTime ? timer : inactiveTime;
			if (currentBehaviour != null)
			{
				currentBehaviour.Notification.Close();
			}
		}
		
		private void ActivatePopup(NotificationWindow window, bool positive)
		{
			// Canvases are force-updated after the text is set, so the layout reflects the new
			// text before Open.
			window.textField.text = GetOpinion(positive);				
			Canvas.ForceUpdateCanvases();
			window.Open(null);
			shouldShow = false;
			
			// On a switch of entity, the previous owner first loses its window reference, so only
			// one entity holds the opinion window at a time.
			if (currentBehaviour != window.owner)
			{
				if (currentBehaviour != null)
				{
					currentBehaviour.Notification = null;
				}
				currentBehaviour = window.owner;
				currentBehaviour.Notification = window;				
			}
		}
		
		private string GetOpinion(bool positive)
		{
			int count = positive ? positiveOpinions.Length : negativeOpinions.Length;			
			// Random.value can be exactly 1, which gives index count; Min clamps it. With nine
			// lines, 1.0 gives 9 and then 8, and 0.5 gives 4.
			int rand =  Mathf.Min(Mathf.FloorToInt(UnityEngine.Random.value * count), count - 1);
			return positive ? positiveOpinions[rand] : negativeOpinions[rand];
		}
		
	}
}
