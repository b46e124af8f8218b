/*
 * Steps through groups of events: each Activate fires every non-null event of the group at head
 * and then advances head, which Init resets to 0.
 */
using FullInspector;
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvivo.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class EventBaseSequence : EventBase
    {
        [ShowInInspector]
        [InspectorDisabled]
        int head;

        [SerializeField]
        public bool repeat = false;

        /// <summary>
        /// This property is write-only: assigning a list appends it to sequence as a new step
        /// unless that same list is already there.
        /// </summary>
        [SerializeField]
        List<EventBase> events
        {
            set
            {
                if (!sequence.Contains(value))
                    sequence.Add(value);
            }
        }
        [InspectorCollectionRotorzFlags(ShowIndices = true)]
        [SerializeField]
        List<List<EventBase>> sequence = new List<List<EventBase>>();

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            base.Init(modules);
            head = 0;
            foreach (var stream in sequence)
                foreach (EventBase evt in stream)
                    if (evt != null)
                        evt.Init(modules, entry);
        }

        public override void Activate()
        {
            // Once past the last step without repeat, further calls do nothing.
            if (sequence.Count <= head)
                return;
            if (sequence[head] != null)
                foreach (EventBase evt in sequence[head])
                    if (evt != null)
                        evt.Activate();
            head++;
            // With three steps and repeat set, head cycles 0, 1, 2, 0.
            if (repeat)
                head %= sequence.Count;
        }
    }
}
