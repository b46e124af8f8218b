/*
 * Sets ProdConsValue on the SwedenBehaviour at the configured coordinate. The write happens only
 * when GetEntityAt returns true, so a coordinate without one leaves everything unchanged.
 */
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Events;
using FullSerializer;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class UpdateSwedenValuesEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Point coord;
        [UnityEngine.SerializeField]
        public float value;

        public override void Activate()
        {
            SwedenBehaviour swedenBehaviour;
            if (modules.entities.GetEntityAt(coord, out swedenBehaviour))
            {
                swedenBehaviour.ProdConsValue = value;
            }
        }

    }
}
