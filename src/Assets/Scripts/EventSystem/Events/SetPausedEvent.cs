/*
 * Calls HyperTime.Pause when paused is true and HyperTime.Start otherwise, so one event type
 * covers both pausing and resuming.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class SetPausedEvent : global::Zalvivo.Events.EventBase
    {
        [UnityEngine.SerializeField]
        public bool paused;
        public override void Activate()
        {
            if (paused) HyperTime.Pause();
            else HyperTime.Start();
        }
    }
}
