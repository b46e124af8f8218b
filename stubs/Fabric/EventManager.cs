// Stands in for the Fabric audio middleware: no sound; keeps the events posted so tests can read them.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction
    {
        PlaySound,
        StopSound
    }

    public class EventManager
    {
        /// <summary>One posted event, as it reached the manager.</summary>
        public struct PostedEvent
        {
            public string eventName;
            public EventAction action;
            public GameObject gameObject;
        }

        private const int MaxPosted = 50;

        private static EventManager instance;

        /// <summary>The last events posted, oldest first (at most 50).</summary>
        public readonly List<PostedEvent> posted = new List<PostedEvent>();

        public static EventManager Instance
        {
            get
            {
                if (instance == null) instance = new EventManager();
                return instance;
            }
        }

        /// <summary>No sound is played, so a parameter changes nothing.</summary>
        public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject)
        {
        }

        public bool PostEvent(string eventName, EventAction eventAction, object parameter, GameObject parentGameObject)
        {
            posted.Add(new PostedEvent { eventName = eventName, action = eventAction, gameObject = parentGameObject });
            if (posted.Count > MaxPosted) posted.RemoveAt(0);
            return true;
        }
    }
}
