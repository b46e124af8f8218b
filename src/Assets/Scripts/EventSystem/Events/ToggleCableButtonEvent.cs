/*
 * Dispatches a CToggleCableButton message with the configured currency type and hide flag.
 * Whatever listens for it decides what to show or hide.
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
    public class ToggleCableButtonEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public CurrencyType type;
        [UnityEngine.SerializeField]
        public bool hide;

        public override void Activate()
        {
            Messenger.Dispatch(new CToggleCableButton()
            {
                type = this.type,
                hide = this.hide
            });
        }
    }
}
