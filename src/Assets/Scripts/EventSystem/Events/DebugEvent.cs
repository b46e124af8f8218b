/*
 * Passes the configured text to D.Log when activated and does nothing else.
 */
using FullSerializer;
using Zalvivo.Events;
using Zalvivo.Managers;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class DebugEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public string text;

        public override void Activate()
        {
            D.Log(this.text);
        }
    }
}
