using System;
using System.Collections.Generic;
using FullInspector;
using FullSerializer;
using Zalvivo.Events;
using UnityEngine;

namespace Zalvivo.Events
{
    /// <summary>
    /// Information about an event to activate at a certain time.
    /// </summary>
    public class TimeLineEntry
    {
        /// <summary>
        /// Adds an event to activate.
        /// </summary>
        [SerializeField]
        public EventBase evt
        {
            set
            {
                // Each assignment appends the event to the entry's list and skips duplicates.
                if (!this.events.Contains(value)) events.Add(value);
            }
        }

        /// <summary>
        /// When to activate the event.
        /// </summary>
        public float time;
        /// <summary>
        /// True if the same event should be activated subsecuently at its <see cref="TimeLineEntry.time"/>
        /// </summary>
        public bool repeat = false;

        /// <summary>
        /// Indicates whether to activate the event if the player is progressing
        /// </summary>
        public bool activateWithProgress = true;

        /// <summary>
        /// Indicates whether to activate the event if the player is not progressing
        /// </summary>
        public bool activateWithStagnation;

        /// <summary>
        /// Indicates if the event been done. Not for public use.
        /// </summary>
        [NonSerialized]
        public bool done;

        [SerializeField]
        private List<EventBase> events;

        public TimeLineEntry()
        {
            // The list always exists, so an entry without events is empty and never null.
            this.events = new List<EventBase>();
        }
        /// <summary>
        /// Access the list of events. Not for external use.
        /// </summary>
        public List<EventBase> Events => this.events;
    }
}
