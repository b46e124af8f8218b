/*
 * On activation, dispatches a swipe-marker update with show set to false, which hides the marker;
 * no target or offset goes with it.
 */
using UnityEngine;
using Zalvivo.Events;
using FullSerializer;
using Zalvivo;
using FullInspector;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class HideSwipeMarker : EventBase
    {
        public override void Activate()
        {
            CUpdateSwipeMarker msg = new CUpdateSwipeMarker();
            msg.show = false;

            Messenger.Dispatch(msg);
        }
    }
}
