/*
 * Fires its events only on POWER_SHORTAGE entity notifications. Its type check runs first, then
 * EntityMessageTrigger's position filter.
 */
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Sim;
using UnityEngine.UI;
using SollaVik;

namespace Zalvivo.EventTriggers
{
    public class OutOfPowerMessageTrigger: EntityMessageTrigger<NEntityNotification>
    {
        public override void FireEvent(NEntityNotification msg)
        {
            if (msg.type == EntityNotificationType.POWER_SHORTAGE)
            {
                base.FireEvent(msg);
            }
        }
    }
}
