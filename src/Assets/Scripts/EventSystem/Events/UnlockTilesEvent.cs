/*
 * Calls MarkCoordAsValid on the level grid for each listed tile, reversing LockTilesEvent, which
 * marks its own list invalid. The two lists are separate, so unlocking needs the same points
 * listed again.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;
using System.Collections.Generic;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    /// <summary>
    /// Unlocks tiles, see <see cref="LockTilesEvent"/>
    /// </summary>
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class UnlockTilesEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public List<Point> tiles;
        public override void Activate()
        {
            foreach (var point in this.tiles)
            {
                this.modules.level.Grid.MarkCoordAsValid(point);
            }
        }
    }
}
