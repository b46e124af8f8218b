/*
 * Base classes for triggers that run a list of message events whenever a message of type T is
 * dispatched. Init resets the counters, initialises each event and subscribes FireEvent to T, and
 * Dispose unsubscribes it. FireEvent activates the events in list order with the message. A
 * one-shot trigger then marks itself done and calls OnDone. EntityMessageTrigger adds a filter on
 * the position of the message's entity.
 */
using System;
using System.Collections.Generic;
using Zalvivo.Events;
using Zalvivo.Behaviours.Entities;
using FullInspector;
using FullSerializer;
using SollaVik;
using Zalvivo.Managers;
using Zalvivo.Sim;
using Zalvivo.Data;
using UnityEngine;

namespace Zalvivo.EventTriggers
{
    public abstract class MessageTrigger<T> : IMessageTrigger where T: Message
    {
        [ShowInInspector]
        [InspectorDisabled]
        public bool initialized { get; private set; }

        [SerializeField]
        private List<MessageEventBase> events = new List<MessageEventBase>();

        public bool oneShot = false;
        [InspectorDisabled]
        [ShowInInspector]
        private bool done = false;
        [ShowInInspector]
        [InspectorDisabled]
        private int count = 0;

        protected EventManager manager;

        protected MessageTrigger()
        {
        }

        public virtual void Init(EventManager eventManager, ModuleRefs refs)
        {
            count = 0;
            done = false;
            initialized = true;
            manager = eventManager;
            foreach (var evt in this.events)
            {
                if(evt != null)
                    evt.Init(refs);
            }
            Messenger.AddListener<T>(FireEvent);
        }

        public virtual void Dispose()
        {
            Messenger.RemoveListener<T>(FireEvent);
        }

        public Action OnDone { get; set; }

        public virtual void FireEvent(T msg)
        {
            // Once done, later messages are ignored until Init clears the flag.
            if (done) return;
            count++;
            foreach (var evt in this.events)
            {
                if (evt != null)
                    evt.Activate(msg);
            }
            // done becomes true only for oneShot triggers, so OnDone runs once, after every event
            // has run. A repeating trigger keeps raising count on each firing.
            done = oneShot;
            if (done)
            {
                OnDone?.Invoke();
            }
        }

        [SerializeField]
        public MessageEventBase evt
        {
            // Write-only: each assignment appends to events unless that instance is already
            // listed, so repeats don't duplicate it.
            set { if (!this.events.Contains(value)) this.events.Add(value); }
        }
    }

    public abstract class EntityMessageTrigger<T> : MessageTrigger<T> where T : Message, IEntityMessage
    {
        public bool any;

        [InspectorHideIf("any")]
        public Point position;

        protected EntityMessageTrigger()
        {
        }

        public override void FireEvent(T msg)
        {
            // With any unset, only messages whose entity sits exactly on position pass. Subclasses
            // with extra filters run their own check first and then call this.
            if (any || msg.entity.Data.Coord == position)
            {
                base.FireEvent(msg);
            }
        }
    }
}
