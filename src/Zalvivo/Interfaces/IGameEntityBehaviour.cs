using UnityEngine;
using Zalvivo.Managers;

namespace Zalvivo.Interfaces
{
    /// <summary>
    /// A placed grid entity. Implementers are MonoBehaviours, found on their GameObject with
    /// GetComponent&lt;IGameEntityBehaviour&gt;().
    /// </summary>
    public interface IGameEntityBehaviour
    {
        IGameEntityDefinition Data { get; }

        ModuleRefs Modules { get; set; }

        /// <summary>
        /// The notification window shown over the entity, or null.
        /// </summary>
        NotificationWindow Notification { get; set; }

        Transform NotificationAnchor { get; }

        /// <summary>
        /// Called once the entity stands on the board and its coordinate is set.
        /// </summary>
        void Placed();
    }
}
