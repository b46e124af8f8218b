/*
 * Plain data record for a repair of one game entity: its duration, remaining time and progress.
 */
using UnityEngine;
using Zalvivo.Interfaces;

namespace Zalvivo.Data
{
    public class RepairJob
    {
        public IGameEntityBehaviour entity;

        public float duration;
        public float remainingTime;
        public float progress;
    }

}
