/*
 * Fires its events only on NCustomEvent messages whose eventName exactly equals this trigger's
 * eventName, using a case-sensitive string comparison; other names are ignored.
 */
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Events;
using Zalvivo.Sim;
using UnityEngine.UI;
using SollaVik;

namespace Zalvivo.EventTriggers
{
    public class CustomEventTrigger: MessageTrigger<NCustomEvent>
    {
        public string eventName;

        public override void FireEvent(NCustomEvent msg)
        {
            if (msg.eventName == this.eventName)
            {
                base.FireEvent(msg);
            }
        }
    }
}
