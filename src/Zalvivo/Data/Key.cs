using Zalvivo.Grids;
using UnityEngine;
using Zalvivo.Managers;

namespace Zalvivo.Data {
    /// <summary>A keyboard key option available in the game.</summary>
    public class Key {
        /// <summary>The information text for this key.</summary>
        public string info;
        /// <summary>The KeyCode to check for.</summary>
        public KeyCode code;
        /// <summary>The type of entity this key refers to.</summary>
        public EntityType entityType;
        /// <summary>The way in which the entity is affected once this keyboard key is pressed.</summary>
        public GenericStatus mode;
    }
}
