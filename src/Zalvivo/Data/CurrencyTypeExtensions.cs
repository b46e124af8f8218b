/*
 * Maps between currency types and entity sizes. IsSameSizeAs tests a currency type against an
 * entity type, SetSameSizeAs picks the currency type for an entity type, and GetEntitySize goes
 * the other way. Each one checks transformer first, then large, medium and small. The entity-side
 * checks reduce an entity type through EntityTypeHelper before comparing.
 */
using Zalvivo.Data;

namespace Zalvivo.Data {
    /// <summary>
    ///   <para>Utilities functions for <see cref="CurrencyType">CurrencyType</see>s</para>
    /// </summary>
    public static class CurrencyTypeExtensions {
        /// <param name="ctype">Currency type.</param>
        /// <param name="size">Entity size to compare.</param>
        /// <summary>
        ///   <para>Checks wether a currency type is the same size as selected <see cref="EntityType">EntityType</see>.</para>
        /// </summary>
        public static bool IsSameSizeAs(this CurrencyType ctype, EntityType size) {
            // The transformer case compares the base type, while the size cases below compare the
            // size type, so a transformer entity matches a transformer currency whatever its size.
            if (IsTransformer(ctype) && EntityTypeHelper.GetBaseType(size) == EntityType.TRANSFORMER) {
                return true;
            }
            // Calls with an EntityType argument bind to the private overloads below, and calls
            // with a CurrencyType bind to the public extension methods.
            if (IsLarge(ctype) && IsLarge(size)) {
                return true;
            }
            if (IsMedium(ctype) && IsMedium(size)) {
                return true;
            }
            if (IsSmall(ctype) && IsSmall(size)) {
                return true;
            }
            return false;
        }

        /// <summary>
        ///   <para>Gets a currency type for an entity type</para>
        /// </summary>
        public static CurrencyType SetSameSizeAs(this CurrencyType ctype, EntityType size) {
            // The ctype receiver is never read, so the result depends only on size. Because the
            // transformer check runs first, a transformer entity maps to TRANSFORMER even if its
            // size type would match a tower.
            if (EntityTypeHelper.GetBaseType(size) == EntityType.TRANSFORMER) {
                return CurrencyType.TRANSFORMER;
            }
            if (IsLarge(size)) {
                return CurrencyType.TRANSMISSION_TOWER_LARGE;
            }
            if (IsMedium(size)) {
                return CurrencyType.TRANSMISSION_TOWER_MEDIUM;
            }
            if (IsSmall(size)) {
                return CurrencyType.TRANSMISSION_TOWER_SMALL;
            }
            // An entity type whose size type is not large, medium or small yields DEFAULT.
            return CurrencyType.DEFAULT;
        }

        public static EntityType GetEntitySize(this CurrencyType ctype) {
            if (IsTransformer(ctype)) {
                return EntityType.TRANSFORMER;
            }
            if (IsLarge(ctype)) {
                return EntityType.LARGE;
            }
            if (IsMedium(ctype)) {
                return EntityType.MEDIUM;
            }
            if (IsSmall(ctype)) {
                return EntityType.SMALL;
            }
            // Any other currency type, DEFAULT included, falls back to SMALL.
            return EntityType.SMALL;
        }

        public static bool IsTransformer(this CurrencyType ctype) {
            return ctype == CurrencyType.TRANSFORMER;
        }

        public static bool IsLarge(this CurrencyType ctype) {
            return ctype == CurrencyType.TRANSMISSION_TOWER_LARGE;
        }

        public static bool IsMedium(this CurrencyType ctype) {
            return ctype == CurrencyType.TRANSMISSION_TOWER_MEDIUM;
        }

        public static bool IsSmall(this CurrencyType ctype) {
            return ctype == CurrencyType.TRANSMISSION_TOWER_SMALL;
        }

        private static bool IsLarge(EntityType etype) {
            return EntityTypeHelper.GetSizeType(etype) == EntityType.LARGE;
        }

        private static bool IsMedium(EntityType etype) {
            return EntityTypeHelper.GetSizeType(etype) == EntityType.MEDIUM;
        }

        private static bool IsSmall(EntityType etype) {
            return EntityTypeHelper.GetSizeType(etype) == EntityType.SMALL;
        }
    }
}
