/*
 * Dispatches a CZoomToCoord message with the configured grid coordinate and zoom level. Moving the
 * camera is left to whatever listens for that message.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class ZoomToCoordEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Point coord;
        [UnityEngine.SerializeField]
        public CameraZoomLevel zoomLevel;

        public override void Activate()
        {
            Messenger.Dispatch(new CZoomToCoord(){
                coord = this.coord,
                zoomLevel = this.zoomLevel
            });
        }
    }
}
