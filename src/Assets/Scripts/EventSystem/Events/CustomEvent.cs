/*
 * When activated, sends a custom-event message through the messenger that carries the configured
 * event name, so listeners can react to a name that is set as data.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Events;
using SollaVik;
using FullSerializer;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class CustomEvent : EventBase
    {
        [SerializeField]
        public string eventName;

        public override void Activate()
        {
            Messenger.Dispatch(new NCustomEvent() { eventName = eventName });
        }
    }
}
