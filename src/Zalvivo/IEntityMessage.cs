using Zalvivo.Interfaces;

namespace Zalvivo
{
    /// <summary>
    /// A message about one entity, so handlers can read it without knowing the message type.
    /// </summary>
    public interface IEntityMessage
    {
        IGameEntityBehaviour entity { get; }
    }
}
