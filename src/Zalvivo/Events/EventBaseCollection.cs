/*
 * Groups events so one Init or Activate reaches each non-null child in list order.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvivo.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class EventBaseCollection : EventBase
    {
        [SerializeField]
        private List<EventBase> events = new List<EventBase>();

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            // The base receives only modules, so its entry stays at the default null, while each
            // child receives the given entry.
            base.Init(modules);
            foreach (EventBase evt in events)
                if (evt != null)
                    evt.Init(modules, entry);
        }

        public override void Activate()
        {
            foreach (EventBase evt in events)
                if (evt != null)
                    evt.Activate();
        }
    }
}
