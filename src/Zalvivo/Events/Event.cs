/*
 * Base classes for timeline events. Init stores the module references, which are excluded from
 * serialization. EventBase turns the Activate that takes a message into a parameterless one that
 * subclasses implement.
 */
using UnityEngine;
using FullSerializer;
using SollaVik;


namespace Zalvivo.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public abstract class MessageEventBase
    {
        [System.NonSerialized]
        protected ModuleRefs modules;

        public abstract void Activate(Message msg);

        public virtual void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            this.modules = modules;
        }
    }

    public abstract class EventBase : MessageEventBase
    {
        public sealed override void Activate(Message msg)
        {
            Activate();
        }

        public abstract void Activate();
    }
}
