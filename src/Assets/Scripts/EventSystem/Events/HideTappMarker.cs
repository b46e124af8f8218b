/*
 * On activation, dispatches a tap-marker update with show set to false so listeners hide the tap
 * marker; it has no settings.
 */
using UnityEngine;
using Zalvivo.Events;
using SollaVik;
using FullSerializer;
using Zalvivo;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class HideTappMarker : EventBase
    {
        public override void Activate()
        {
            CUpdateTappMarker msg = new CUpdateTappMarker();
            msg.show = false;

            Messenger.Dispatch(msg);
        }
    }
}
