using System;
using UnityEngine;
using Zalvivo.Managers;

namespace Zalvivo.UI
{
    /// <summary>
    /// Sprites by name from Resources/Sprites, cached by ResourceManager. A missing sprite gives
    /// null.
    /// </summary>
    public static class SpriteCacher
    {
        public static Sprite GetSprite(string name)
        {
            return ResourceManager.LoadSprite(name);
        }

        /// <summary>
        /// The callback runs at once, before Get returns.
        /// </summary>
        public static void Get(string name, Action<Sprite> callback)
        {
            callback(GetSprite(name));
        }
    }
}
