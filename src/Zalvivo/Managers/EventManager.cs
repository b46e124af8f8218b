/*
 * Runs a level's scripted events. It listens for level loading and unloading messages, wires the
 * level's timeline and triggers to itself on load, and tears them down on unload. While a level
 * runs, the level manager's OnUpdate calls Update each frame, which advances the timeline and then
 * updates the registered updateable events. Those events join and leave through AddToUpdate and
 * RemoveFromUpdate, whose requests are queued and applied at fixed points in Update.
 */
namespace Zalvivo.Managers {
    using Zalvivo.Events;
    using System.Collections.Generic;
    using SollaVik;
    using UnityEngine;
    using Zalvivo.EventTriggers;
    using Zalvivo.Data;

    public class EventManager {
        private ModuleRefs modules;
        private TimeLine timeLine;
        private List<IMessageTrigger> eventList;
        private ObservableList<IMessageTrigger> dynamicEventList;
        private List<IUpdateableEvent> _activeEvents = new List<IUpdateableEvent>(100);
        private List<IUpdateableEvent> _toRemove = new List<IUpdateableEvent>(100);
        private List<IUpdateableEvent> _toAdd = new List<IUpdateableEvent>(100);

        public List<string> activeConditions;
        private const int notifsPerTimeline = 3;

        public EventManager(ModuleRefs modRefs) {
            modules = modRefs;
            Messenger.AddListener<NLevelLoading>(OnLevelLoaded);
            Messenger.AddListener<NLevelUnloading>(Clear);
        }

        private void Clear(NLevelUnloading msg) {
            _activeEvents.Clear();
            _toRemove.Clear();
            _toAdd.Clear();

            // If nothing was loaded, there is no Update hook or trigger to release, so only the
            // queues are cleared.
            if (modules.level == null || eventList == null)
                return;

            modules.level.OnUpdate -= Update;

            foreach (IMessageTrigger et in eventList)
                et.Dispose();

            eventList = null;

            foreach (IMessageTrigger et in dynamicEventList)
                et.Dispose();

            dynamicEventList = null;
        }

        private void OnLevelLoaded(NLevelLoading msg) {
            activeConditions = new List<string>();
            // Removing the handler here and adding it back at the end keeps Update from being
            // subscribed twice when a level loads again.
            if (msg.levelManager != null)
                msg.levelManager.OnUpdate -= Update;
            timeLine = msg.level.timeLine;
            eventList = msg.level.events;

            dynamicEventList = new ObservableList<IMessageTrigger>();
            dynamicEventList.SetAddCallback((IMessageTrigger trigger) => {
                trigger.Init(this, modules);
            });

            dynamicEventList.SetRemoveCallback((IMessageTrigger trigger) => {
                trigger.Dispose();
            });

            // Adds a default repeating notification at the consumer closest to the camera, but
            // only when the timeline has none: with a perfectProgressTime of 90, the interval is
            // 30.
            if (!HasNotificationEvent()) {
                float lenTime = msg.level.levelData.perfectProgressTime;
                float interval = lenTime / notifsPerTimeline;
                timeLine.TimeLineEntries.Add(new TimeLineEntry {
                    time = interval,
                    repeat = true,
                    evt = new Assets.Scripts.EventSystem.Events.GetEntityEvent {
                        filter = EntityType.CONSUMER,
                        mode = Assets.Scripts.EventSystem.Events.GetEntityEvent.SelectionMode.CLOSEST_TO_CAMERA,
                        evt = new Assets.Scripts.EventSystem.Events.NotificationAtEntityEvent { }
                    }
                });
            }

            timeLine.Init(this, modules);
            foreach (IMessageTrigger et in eventList)
                et.Init(this, modules);

            if (msg.levelManager != null)
                msg.levelManager.OnUpdate += Update;
        }

        private bool HasNotificationEvent() {
            foreach (TimeLineEntry e in timeLine.TimeLineEntries) {
                // Checks one level deep: only a NotificationAtEntityEvent wrapped directly by an
                // IEventConnector counts.
                foreach (EventBase evt in e.Events) {
                    Assets.Scripts.EventSystem.Events.IEventConnector con = evt as Assets.Scripts.EventSystem.Events.IEventConnector;
                    if (con == null)
                        continue;

                    Assets.Scripts.EventSystem.Events.NotificationAtEntityEvent noti = con.evt as Assets.Scripts.EventSystem.Events.NotificationAtEntityEvent;
                    if (noti != null)
                        return true;
                }
            }

            return false;
        }

        public void AddMessageTrigger(IMessageTrigger trigger) {
            // Adding runs the add callback, which calls Init, and OnDone later removes the
            // trigger, which disposes it. This needs a loaded level, since dynamicEventList is
            // null before OnLevelLoaded and after Clear.
            dynamicEventList.Add(trigger);
            trigger.OnDone += () => {
                dynamicEventList.Remove(trigger);
            };
        }        

        public void Update() {
            timeLine.Update(HyperTime.deltaTime);

            int count = 0;

            // Queued additions join before the update pass, so an event added during a pass is
            // first updated on the next call.
            if (_toAdd.Count > 0) {
                count = _toAdd.Count;
                for (int i = 0; i < count; i++)
                    _activeEvents.Add(_toAdd[i]);
                _toAdd.Clear();
            }
            // The count is read once, and events that add others during this loop only append to
            // _toAdd, so this list does not change while it is iterated.
            count = _activeEvents.Count;
            for (int i = 0; i < count; i++)
                _activeEvents[i].Update(HyperTime.deltaTime);

            // Removals are applied after the pass, so an event that removes itself still finishes
            // this frame, and List.Remove drops only the first occurrence.
            if (_toRemove.Count > 0) {
                count = _toRemove.Count;
                for (int i = 0; i < count; i++)
                    _activeEvents.Remove(_toRemove[i]);
                _toRemove.Clear();
            }
        }

        public void AddToUpdate(IUpdateableEvent evt) {
            _toAdd.Add(evt);
        }

        public void RemoveFromUpdate(IUpdateableEvent evt) {
            _toRemove.Add(evt);
        }
    }
}
