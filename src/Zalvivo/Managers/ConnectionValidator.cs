/*
 * ConnectionValidator is created as a static class to keep with the structure of the rest of
 *  the game, though it is implemented with per-level specific data, and as such might need
 *  a distinct entry point.
 */
namespace Zalvivo.Managers {
    using System.Collections.Generic;
    using UnityEngine;
    using Zalvivo.Data;
    using Zalvivo.Sim;
    using Zalvivo.Sim.Elements;
    using Zalvivo.Interfaces;

    /// <summary>
    /// Validators are stored per base entity type and built by Init, so Init must run before any
    /// lookup; until then the dictionary and the module references are null.
    /// </summary>
    public static class ConnectionValidator {
        /// <summary>
        /// Returns true when the neighbour can take one more connection; the shown validators look
        /// only at the neighbour's own Connections and do not read entityCoord.
        /// </summary>
        public delegate bool Validator(ICircuitEntityBehaviour neighbour, Point entityCoord);

        private static ModuleRefs modules;
        private static Dictionary<EntityType, Validator> validators;
        private static Validator nullValidator;

        public static void Init(ModuleRefs p_modules) {
            modules = p_modules;

            validators = new Dictionary<EntityType, Validator>();
            validators.Add(EntityType.CABLE, new Validator(ValidateCable));
            validators.Add(EntityType.CONSUMER, new Validator(ValidateConsumer));
            validators.Add(EntityType.PRODUCER, new Validator(ValidateProducer));

            // Any type without a registered validator falls back to this one, so it never accepts
            // a connection.
            nullValidator = (ICircuitEntityBehaviour neighbour, Point entityCoord) => {
                return false;
            };
        }

        private static bool ValidateCable(ICircuitEntityBehaviour neighbour, Point entityCoord) {
            // A cable accepts another link only while it uses 0 or 1 slots, so it can join at most
            // two neighbours.
            return TakenConnections(neighbour.Data.Connections) < 2;           
        }

        private static bool ValidateConsumer(ICircuitEntityBehaviour neighbour, Point entityCoord) {
            // Consumers and producers keep accepting links until four slots are taken.
            return TakenConnections(neighbour.Data.Connections) < 4;
        }

        private static bool ValidateProducer(ICircuitEntityBehaviour neighbour, Point entityCoord) {
            return TakenConnections(neighbour.Data.Connections) < 4;
        }

        /// <summary>
        /// Point.zero marks an empty slot, so for example [(1,0), zero, (0,-1), zero] gives 2.
        /// </summary>
        public static int TakenConnections(Point[] connections) {
            int count = 0;
            foreach (Point p in connections)
                if (p != Point.zero)
                    count++;

            return count;
        }

        /// <summary>
        /// Connections hold offsets from the entity's Coord, so with Coord (3,5) an offset of (1,0)
        /// reaches target (4,5).
        /// </summary>
        public static bool HasDirectConnectionTo(Point target, ICircuitEntityBehaviour entity) {
            bool ret = false;

            foreach (Point p in entity.Data.Connections) {
                if (entity.Data.Coord + p == target)
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Keeps only neighbours that have an offset pointing back at realCoord, and adds an entity
        /// once per matching offset. An empty input comes back as the same list instance, and any
        /// other input gives a new list.
        /// </summary>
        public static List<ICircuitEntityBehaviour> FilterNeighbours(Point realCoord, List<ICircuitEntityBehaviour> neighbours) {
            if (neighbours.Count == 0)
                return neighbours;

            List<ICircuitEntityBehaviour> ret = new List<ICircuitEntityBehaviour>(4);

            foreach (ICircuitEntityBehaviour entity in neighbours) {
                foreach (Point coord in entity.Data.Connections) {
                    if (entity.Data.Coord + coord == realCoord)
                        ret.Add(entity);
                }
            }

            return ret;
        }

        private static Validator GetValidator(EntityType type) {
            Validator validator = null;
            // The lookup uses the base type from EntityTypeHelper, not the type itself, and a
            // missing entry leaves validator null so the rejecting fallback is returned.
            validators.TryGetValue(EntityTypeHelper.GetBaseType(type), out validator);
            return validator ?? nullValidator;
        }

        private static int ElementCount(ICircuitEntityBehaviour entity) {
             // Counts circuit elements at the entity's VirtualCoord, not its Coord, through the
             // simulator held in the module references.
             List<CircuitElement> elements = modules.simulator.Circuit.GetElements(entity.Data.VirtualCoord);
            return elements.Count;
        }
    }
}
