/*
 * Fires its events on CAdvanceTutorial messages, such as those AdvanceTutorialEvent dispatches.
 */
using Zalvivo.Events;
using SollaVik;
using Zalvivo.Managers;

namespace Zalvivo.EventTriggers
{
    public class AdvanceTutorialTrigger : MessageTrigger<CAdvanceTutorial>
    {
    }
}
