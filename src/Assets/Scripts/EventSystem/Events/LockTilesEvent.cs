using System.Collections.Generic;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    /// <summary>
    /// Locks tiles, meaning the player can't build on tile or do anything with it.
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class LockTilesEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public List<Point> tiles;
        public override void Activate()
        {
            foreach (var point in this.tiles)
            {
                this.modules.level.Grid.MarkCoordAsInvalid(point);
            }
        }
    }
}
