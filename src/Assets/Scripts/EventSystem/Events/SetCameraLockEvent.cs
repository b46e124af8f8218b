/*
 * Copies the locked flag onto the touch camera module's LockedFromUserInput when activated.
 * Another instance with locked false sets it back.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class SetCameraLockEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public bool locked;

        public override void Activate()
        {
            this.modules.mobileTouchCamera.LockedFromUserInput = this.locked;
        }
    }
}
