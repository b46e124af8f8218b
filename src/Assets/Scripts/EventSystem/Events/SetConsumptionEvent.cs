/*
 * Overwrites the minimum and maximum consumption of the ConsumerBehaviour on the configured tile.
 * If none is found there, activation does nothing.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using SollaVik;
using FullSerializer;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class SetConsumptionEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Point tile;
        [UnityEngine.SerializeField]
        public float minConsumption;
        [UnityEngine.SerializeField]
        public float maxConsumption;
        public override void Activate()
        {
            ConsumerBehaviour behaviour;
            this.modules.entities.GetEntityAt(tile.x, tile.y, out behaviour);
            if (behaviour == null) return;
            // Values are stored as configured; no clamping or min/max ordering is applied here.
            behaviour.Data.MinConsumption = minConsumption;
            behaviour.Data.MaxConsumption = maxConsumption;
            behaviour.Data.MinConsumption = minConsumption;
        }
    }
}
