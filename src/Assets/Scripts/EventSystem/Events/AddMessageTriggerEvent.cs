/*
 * Hands the configured message trigger to the event manager's AddMessageTrigger when the event
 * activates. A null trigger is skipped, so activation then does nothing.
 */
using Zalvivo;
using Zalvivo.Events;
using FullSerializer;
using SollaVik;
using Zalvivo.Data;
using Zalvivo.EventTriggers;

namespace Assets.Scripts.EventSystem.Events
{
    /// <summary>
    /// Set active message event trigger
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class AddMessageTriggerEvent: EventBase
    {
        [UnityEngine.SerializeField]
        public IMessageTrigger trigger;
        public override void Activate()
        {
            if (this.trigger != null)
            {
                this.modules.eventManager.AddMessageTrigger(trigger);
            }
        }
    }
}
