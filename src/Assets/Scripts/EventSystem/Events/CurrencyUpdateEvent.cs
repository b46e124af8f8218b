/*
 * Dispatches a CUpdateCurrency message for the chosen currency and amount. The mode is fixed to
 * GenericStatus.ADD, so the inspector only sets the type and amount.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class CurrencyUpdateEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public int amount;
        [UnityEngine.SerializeField]
        public CurrencyType type;

        public override void Activate()
        {
            Messenger.Dispatch(new CUpdateCurrency()
            {
                type = this.type,
                amount = this.amount,
                mode = GenericStatus.ADD
            });
        }
    }
}
