using Zalvivo.Data;
using Zalvivo.Sim;

namespace Zalvivo.Interfaces
{
    /// <summary>
    /// The data of a grid entity, stored in levels and defaults.
    /// </summary>
    public interface IGameEntityDefinition
    {
        EntityType Type { get; set; }

        EntityTags Tags { get; set; }

        Point Coord { get; set; }

        string PrefabName { get; }

        string ThumbnailName { get; }

        int LocalizedName { get; }

        /// <summary>
        /// The entity this data belongs to. Can be null.
        /// </summary>
        IGameEntityBehaviour Owner { get; }

        IGameEntityDefinition Clone();

        /// <summary>
        /// Fills the values left empty from the given default definition.
        /// </summary>
        void FillDefaultValues(IGameEntityDefinition def);
    }
}
