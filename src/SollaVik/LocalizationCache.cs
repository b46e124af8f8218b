/*
 * Maps string ids to LocalEntry objects that persist across language loads.
 */
using System;
using System.Collections.Generic;

namespace SollaVik
{
    public class LocalizationCache
    {
        private Dictionary<int, LocalEntry> localEntries;

        public LocalizationCache(int size)
        {
            localEntries = new Dictionary<int, LocalEntry>(size);
        }

        public void Set(int id, string content)
        {
            // Existing entries are updated in place so their subscribers receive the new text; a
            // new id gets a fresh entry with no subscribers.
            if(localEntries.ContainsKey(id)) 
            {
                localEntries[id].SetContent(content);
            }
            else 
            {
                localEntries.Add(id, new LocalEntry(content));
            }
        }

        public void Get(int id, Action<string> callback)
        {
            LocalEntry entry;
            if(localEntries.TryGetValue(id, out entry)) 
            {
                entry.OnChange(callback);
            }
        }

        public void RemoveCallback(int id, Action<string> callback)
        {
            LocalEntry entry;
            if(localEntries.TryGetValue(id, out entry)) 
            {
                entry.RemoveDelegate(callback);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<int, LocalEntry> entries
        {
            get
            {
                return localEntries;
            }
        }
    }
}
