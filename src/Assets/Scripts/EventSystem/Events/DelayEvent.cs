/*
 * Activates a wrapped event after a delay in seconds. Activate registers this object on the event
 * manager's update list. Each Update adds the frame time, and once the total reaches the delay it
 * fires the wrapped event, leaves the list and resets, so it can run again.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class DelayEvent : global::Zalvivo.Events.EventBase, IUpdateableEvent
    {
        [UnityEngine.SerializeField]
        public float delay;
        [UnityEngine.SerializeField]
        public global::Zalvivo.Events.EventBase evt;

        private float time = 0f;

        public override void Init(ModuleRefs modules, global::Zalvivo.Events.TimeLineEntry entry = null)
        {
            base.Init(modules, entry);
            if (this.evt != null)
            {
                this.evt.Init(modules, entry);
            }
            time = 0f;
        }

        public override void Activate()
        {
            this.modules.eventManager.AddToUpdate(this);
        }

        public void Update(float deltaTime)
        {
            time += deltaTime;
            // Example: a delay of 2 with 0.5 s frames fires on the fourth update, and a delay of
            // zero or less fires on the first.
            if (time >= delay)
            {
                if (this.evt != null)
                {
                    this.evt.Activate();
                }

                this.modules.eventManager.RemoveFromUpdate(this);
                time = 0f;
            }
        }
    }
}
