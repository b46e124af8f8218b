using Zalvivo.Events;

namespace Assets.Scripts.EventSystem.Events
{
    /// <summary>
    /// An event that passes its activation on to another event.
    /// </summary>
    public interface IEventConnector
    {
        MessageEventBase evt { get; set; }
    }
}
