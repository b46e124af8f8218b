/*
 * Message holding an entity type, a grid point and a neighbouring circuit entity.
 */
using Zalvivo.Data;
using Zalvivo.Sim;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CAddEntity : SollaVik.Message {

        public EntityType type;
        public Point coord;
        public ICircuitEntityBehaviour neighbour;
    }
}
