using System;
using System.Collections.Generic;
using UnityEngine;

namespace SollaVik
{
    /// <summary>
    /// Reuses items instead of creating new ones. With a prefab, each item is a clone of it under
    /// the parent (T is the GameObject or a component on it); without one, T is created plainly, a
    /// component T on a new GameObject. The pool holds size items; when all are in use it grows
    /// only if told to. Unless switched off, the pool activates an item's GameObject on Spawn and
    /// deactivates it on Despawn.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private int size;
        private bool grow;
        private Transform parent;
        private GameObject prefab;
        private bool autoShowHide = true;

        private Queue<T> available = new Queue<T>();
        private List<T> actives = new List<T>();

        /// <summary>
        /// Called with each item after it is despawned, also by Reset.
        /// </summary>
        public Action<T> OnDespawned { get; set; }

        public ObjectPool(int size, bool grow)
        {
            this.size = size;
            this.grow = grow;
        }

        public ObjectPool(Transform parent, GameObject prefab, int size, bool grow) : this(size, grow)
        {
            this.parent = parent;
            this.prefab = prefab;
        }

        /// <summary>
        /// The spawned items, oldest first. Despawn removes from this list.
        /// </summary>
        public List<T> Actives
        {
            get { return actives; }
        }

        public GameObject Prefab
        {
            get { return prefab; }
        }

        /// <summary>
        /// Used by the items created from now on.
        /// </summary>
        public void SetPrefab(GameObject prefab)
        {
            this.prefab = prefab;
        }

        /// <summary>
        /// Used by the items created from now on.
        /// </summary>
        public void SetParent(Transform parent)
        {
            this.parent = parent;
        }

        public void SetAutoShowHideGameObjects(bool value)
        {
            autoShowHide = value;
        }

        /// <summary>
        /// Creates items until the pool holds size of them.
        /// </summary>
        public void Fill()
        {
            for (int i = available.Count + actives.Count; i < size; i++)
            {
                T item = Create();
                Show(item, false);
                available.Enqueue(item);
            }
        }

        /// <summary>
        /// Returns false, leaving item as it was, when every item is in use and the pool may not
        /// grow.
        /// </summary>
        public bool Spawn(ref T item)
        {
            T spawned;
            if (available.Count > 0)
            {
                spawned = available.Dequeue();
            }
            else if (grow || actives.Count < size)
            {
                spawned = Create();
            }
            else
            {
                return false;
            }

            actives.Add(spawned);
            Show(spawned, true);
            item = spawned;
            return true;
        }

        /// <summary>
        /// Items that are not spawned from this pool are ignored.
        /// </summary>
        public void Despawn(T item)
        {
            if (!actives.Remove(item))
                return;

            Show(item, false);
            available.Enqueue(item);

            if (OnDespawned != null)
                OnDespawned(item);
        }

        /// <summary>
        /// Despawns every active item, newest first.
        /// </summary>
        public void Reset()
        {
            for (int i = actives.Count - 1; i >= 0; i--)
            {
                Despawn(actives[i]);
            }
        }

        private T Create()
        {
            GameObject go;
            if (prefab != null)
            {
                go = UnityEngine.Object.Instantiate(prefab);
            }
            else if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                go = new GameObject(typeof(T).Name);
            }
            else
            {
                return (T)Activator.CreateInstance(typeof(T));
            }

            if (parent != null)
                go.transform.SetParent(parent, false);

            if (typeof(T) == typeof(GameObject))
                return go as T;

            Component c = go.GetComponent(typeof(T));
            if (c == null && prefab == null)
                c = go.AddComponent(typeof(T));
            return c as T;
        }

        private void Show(T item, bool show)
        {
            if (!autoShowHide)
                return;

            GameObject go = item as GameObject;
            if (go == null)
            {
                Component c = item as Component;
                if (c != null)
                    go = c.gameObject;
            }

            if (go != null)
                go.SetActive(show);
        }
    }
}
