/*
 * Defers a message-carrying event. Activate keeps the message and registers with the event
 * manager's update list; Update then accumulates frame time and, once delay is reached, passes the
 * kept message to evt and unregisters. With delay 2 and frames of 0.5 seconds, the fourth Update
 * fires.
 */
using FullInspector;
using FullSerializer;
using SollaVik;
using Zalvivo;
using Zalvivo.Events;
using UnityEngine;

namespace Assets.Scripts.EventSystem.Events
{
    /// <summary>
    /// Stores the message and activates evt once the Update time summed since Init or the last
    /// firing reaches delay seconds.
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class DelayMessageEvent : MessageEventBase, IUpdateableEvent, IEventConnector
    {
        [SerializeField]
        public float delay;
        float time;
        Message _msg;

        [SerializeField]
        public MessageEventBase evt { get; set; }

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            base.Init(modules, entry);
            if (evt != null) evt.Init(modules, entry);
            time = 0;
        }

        public override void Activate(Message msg)
        {
            // A second Activate before firing replaces the kept message, so the newer one is sent.
            _msg = msg;
            modules.eventManager.AddToUpdate(this);
        }

        public void Update(float deltaTime)
        {
            time += deltaTime;
            if (time >= delay)
            {
                if (evt != null)
                    evt.Activate(_msg);
                modules.eventManager.RemoveFromUpdate(this);
                time = 0;
            }
        }
    }
}
