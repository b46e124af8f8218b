// Stands in for Stan's Assets' SA.Common.Pattern.Singleton: a MonoBehaviour instance made on demand on its own GameObject.
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>Made on first use, and again if its object was destroyed.</summary>
        public static T Instance
        {
            get
            {
                if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
                return instance;
            }
        }
    }
}
