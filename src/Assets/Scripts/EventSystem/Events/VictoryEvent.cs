/*
 * Dispatches an NGameOver message with status WON when activated. It is the counterpart of
 * LooseEvent, which sends LOST.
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
    public class VictoryEvent : EventBase
    {
        public override void Activate()
        {
            Messenger.Dispatch(new NGameOver()
            {
                status = GenericStatus.WON
            });
        }
    }
}
