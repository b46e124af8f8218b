/*
 * Wraps a List<T> and reports changes through three optional callbacks. onAdd runs after Add or
 * Insert, onRemove runs before Remove, RemoveAt or Clear drops an item, and onChange runs after an
 * index assignment. The setters return the list for chaining, and implicit conversions let it
 * stand in for a plain List<T> while sharing the same underlying storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zalvivo.Data
{
    public class ObservableList<T> : IEnumerable, IList<T>
    {
        private Action<T> onAdd;
        private Action<T> onRemove;
        private Action<T> onChange;
        private List<T> _list = new List<T>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public ObservableList<T> SetAddCallback(Action<T> cb)
        {
            onAdd = cb;
            return this;
        }
        public ObservableList<T> SetRemoveCallback(Action<T> cb)
        {
            onRemove = cb;
            return this;
        }
        public ObservableList<T> SetChangeCallback(Action<T> cb)
        {
            onChange = cb;
            return this;
        }
        /// <summary>
        /// Count is read once before the loop, so items the callback adds are not visited.
        /// </summary>
        public ObservableList<T> Each(Action<T> cb)
        {
            int len = _list.Count;
            for (int i = 0; i < len; i++)
            {
                cb(_list[i]);
            }
            return this;
        }
        public void ClearCallbacks()
        {
            onAdd = null;
            onRemove = null;
            onChange = null;
        }

        public T this[int index]
        {
            get
            {
                return _list[index];
            }
            set
            {
                _list[index] = value;
                // Only the new value is reported; the replaced one is not passed to onRemove.
                if (onChange != null)
                    onChange(_list[index]);
            }
        }
        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return (_list as IList).IsReadOnly;
            }
        }

        public void Add(T item)
        {
            _list.Add(item);
            if (onAdd != null)
                onAdd(item);
        }
        public void Clear()
        {
            // Every item is reported before the list empties, so callbacks can still see it in the
            // list.
            if (onRemove != null)
                foreach (var item in _list)
                    onRemove(item);
            _list.Clear();
        }
        public bool Contains(T item)
        {
            return _list.Contains(item);
        }
        public void CopyTo(T[] array, int arrayIndex)
        {
            _list.CopyTo(array, arrayIndex);
        }
        public int IndexOf(T item)
        {
            return _list.IndexOf(item);
        }
        public void Insert(int index, T item)
        {
            _list.Insert(index, item);
            if (onAdd != null)
                onAdd(item);
        }
        public bool Remove(T item)
        {
            // Reports the item only when it is present, and before removing it; with duplicates
            // only the first match is removed.
            if (onRemove != null && _list.Contains(item))
                onRemove(item);
            return _list.Remove(item);
        }
        public void RemoveAt(int index)
        {
            if (onRemove != null)
                onRemove(_list[index]);
            _list.RemoveAt(index);
        }
        public IEnumerator<T> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// Returns the inner list itself, so edits made through the result fire no callbacks.
        /// </summary>
        public static implicit operator List<T>(ObservableList<T> val)
        {
            return val._list;
        }
        /// <summary>
        /// Wraps the given list without copying it and with no callbacks set; null maps to null.
        /// </summary>
        public static implicit operator ObservableList<T>(List<T> val)
        {
            if (val == null)
                return null;
            return new ObservableList<T>()
            {
                _list = val
            };
        }
    }
}
