using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// Set entity build size.
    /// </summary>
    public class CSetEntityBuildSize : SollaVik.Message {

        /// <summary>
        /// Typed as EntityType; the size is given by an entity type.
        /// </summary>
        public EntityType size;
    }
}
