/*
 * Fires its events on NProgressUpdated messages, with no filter beyond the one-shot rule.
 */
using UnityEngine;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Events;
using Zalvivo.Sim;
using UnityEngine.UI;
using SollaVik;

namespace Zalvivo.EventTriggers
{
    public class ProgressUpdatedTrigger: MessageTrigger<NProgressUpdated>
    {
    }
}
