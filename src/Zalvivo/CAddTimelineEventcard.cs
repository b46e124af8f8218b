using Assets.Scripts.EventSystem.Events;
using Zalvivo.Events;

namespace Zalvivo {

    /// <summary>
    /// Add timeline entry message
    /// </summary>
    public class CAddTimelineEventcard : SollaVik.Message {

        public EventCardEvent evt;
        /// <summary>
        /// Event card and its timeline entry.
        /// </summary>
        public TimeLineEntry entry;
    }
}
