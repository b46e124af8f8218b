using UnityEngine;
using System.Collections.Generic;

namespace SollaVik
{
    /// <summary>
    /// GO.
    /// </summary>
    public static class GO
    {
        /// <summary>
        /// Creates a list of components of type T for all children in a Transform.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T[] FindInChildren<T>(Transform parent)
        {
            // Looks only at direct children, and skips any child without a T.
            var found = new List<T>();
            foreach(Transform child in parent) 
            {
                var comp = child.GetComponent<T>();

                // Compared as a Unity object, so the placeholder the editor returns for a missing
                // component counts as null too, and children that lack one are dropped.
                if((comp as Object) == null) 
                {
                    continue;
                }

                found.Add(comp);
            }
            return found.ToArray();
        }

        /// <summary>
        /// Finds all children of a single parent, including grandchildren and 
        /// further offspring.
        /// </summary>
        /// <param name="parent">Parent.</param>
        /// <param name="children">Children.</param>
        /// <param name="validator">Validator.</param>
        public static void FindAllChildren(Transform parent, ref List<Transform> children, System.Predicate<Transform> validator = null)
        {
            foreach(Transform child in parent) 
            {
                // Check to see if validator is null, if not, 
                // use it to validate the child.
                if(validator == null || validator(child)) 
                {
                    children.Add(child);
                }

                if(child.childCount > 0) 
                {
                    FindAllChildren(child, ref children, validator);
                }
            }
        }

        /// <summary>
        /// Creates a list of gameobjects children based on name.
        /// </summary>
        /// <returns>The children.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="objectName">Object name.</param>
        public static GameObject[] FindChildren(Transform parent, string objectName)
        {
            // Direct children only, matched on the exact name.
            int childCount = parent.childCount;
            var found = new List<GameObject>();

            for(int i = 0; i < childCount; i ++) 
            {
                Transform child = parent.GetChild(i);
                if(child == null) 
                {
                    continue;
                }

                if(child.name == objectName) 
                {
                    found.Add(child.gameObject);
                }
            }

            return found.ToArray();
        }
    }
}
