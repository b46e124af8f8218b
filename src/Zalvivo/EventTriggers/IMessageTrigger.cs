using System;
using Zalvivo.Managers;

namespace Zalvivo.EventTriggers
{
    /// <summary>
    /// Listens for a message between Init and Dispose and runs its events on it.
    /// </summary>
    public interface IMessageTrigger
    {
        void Init(EventManager eventManager, ModuleRefs refs);

        void Dispose();

        /// <summary>
        /// Called when the trigger has fired for the last time.
        /// </summary>
        Action OnDone { get; set; }
    }
}
