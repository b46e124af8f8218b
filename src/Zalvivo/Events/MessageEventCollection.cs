/*
 * Fans a message out: Init and Activate pass along to each non-null child message event in list
 * order, and every child receives the same message object.
 */
using FullSerializer;
using SollaVik;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvivo.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class MessageEventCollection : MessageEventBase
    {
        [SerializeField]
        private List<MessageEventBase> events = new List<MessageEventBase>();

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            // Only modules reach the base; the children receive entry as given.
            base.Init(modules);
            foreach (MessageEventBase evt in events)
                if (evt != null)
                    evt.Init(modules, entry);
        }

        public override void Activate(Message msg)
        {
            foreach (MessageEventBase evt in events)
                if (evt != null)
                    evt.Activate(msg);
        }
    }
}
