/*
 * Treats EntityTags as bit flags and returns new values through bitwise operations, leaving the
 * input unchanged.
 */
using Zalvivo.Interfaces;

namespace Zalvivo.Data {
    public static class TagsUtil {
        /// <summary>
        /// True only when every bit of hasTag is set in tags, so an empty hasTag always gives true.
        /// </summary>
        public static bool HasTag(this EntityTags tags, EntityTags hasTag) {
            return (tags & hasTag) == hasTag;
        }

        public static EntityTags AddTag(this EntityTags tags, EntityTags setTag) {
            return tags | setTag;
        }

        public static EntityTags RemoveTag(this EntityTags tags, EntityTags removeTag) {
            return tags & ~removeTag;
        }

        public static EntityTags ToggleTag(this EntityTags tags, EntityTags toggleTag) {
            return tags ^ toggleTag;
        }
    }
}
