/*
 * Message pairing an EventCardEvent with a TimeLineEntry; both fields start null until assigned.
 */
using Assets.Scripts.EventSystem.Events;
using Zalvivo.Events;

namespace Zalvivo {

    /// <summary>
    /// Trigger eventcard message.
    /// </summary>
    public class CTriggerEventcard : SollaVik.Message {

        public EventCardEvent evt;
        public TimeLineEntry entry;
    }
}
