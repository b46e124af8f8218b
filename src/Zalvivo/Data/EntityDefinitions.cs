/*
 * A plain container that pairs a pool size with a list of entity definitions.
 */
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Managers;

namespace Zalvivo.Data {
    public class EntityDefinitions {
        /// <summary>The size of the pool.</summary>
        public int poolSize;

        public List<IGameEntityDefinition> entities;
    }
}
