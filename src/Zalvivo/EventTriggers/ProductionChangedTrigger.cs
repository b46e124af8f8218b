/*
 * Fires its events on NProductionChanged messages whose production passes a configurable
 * comparison with value. The comparison runs first, then EntityMessageTrigger's position filter.
 */
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Sim;
using UnityEngine.UI;
using SollaVik;
using FullInspector;
using Zalvivo.Managers;

namespace Zalvivo.EventTriggers
{
    public class ProductionChangedTrigger : EntityMessageTrigger<NProductionChanged>
    {
        [SerializeField]
        public calculation Calculation = calculation.None;
        [InspectorHideIf("_show")]
        public float value = 0;

        /// <summary>
        /// True for None, where value is unused and hidden in the inspector.
        /// </summary>
        private bool _show { get { return (this.Calculation == calculation.None); } }

        public enum calculation
        {
            None,
            Above,
            Below,
            Equal
        }

        public override void FireEvent(NProductionChanged msg)
        {
            switch (this.Calculation)
            {
                case calculation.None:
                    break;
                // Above and Below both include equality. With value 10, a production of exactly 10
                // passes Above, Below and Equal, while 9 fails Above and 11 fails Below.
                case calculation.Above:
                    if (msg.production < value) return;
                    break;
                case calculation.Below:
                    if (msg.production > value) return;
                    break;
                case calculation.Equal:
                    if (msg.production != value) return;
                    break;
                default:
                    return;
            }

            base.FireEvent(msg);
        }
    }
}
