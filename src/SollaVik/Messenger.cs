using System;
using System.Collections.Generic;

namespace SollaVik
{
    public class Messenger
    {
        private delegate void MessageDelegate(Message msg);
        public delegate void MessageDelegate<T>(T msg) where T : Message;

        private static Dictionary<Type, MessageDelegate> delegates = new Dictionary<Type, MessageDelegate>();
        private static Dictionary<Delegate, MessageDelegate> delegateLookup = new Dictionary<Delegate, MessageDelegate>();

        /// <summary>
        /// Adds a listener for a specific message type.
        /// </summary>
        /// <typeparam name="T">The class type to listen to.</typeparam>
        /// <param name="del">Del.</param>
        public static void AddListener<T>(MessageDelegate<T> del) where T : Message
        {
            // Each delegate is registered once. A second add is ignored, even under another type.
            if (delegateLookup.ContainsKey(del)) 
            {
                return;
            }

            // The wrapper is kept in delegateLookup so RemoveListener can find the exact instance
            // to unsubscribe.
            MessageDelegate internalDelegate = (msg) => del((T)msg);
            delegateLookup[del] = internalDelegate;

            MessageDelegate tempDel;
            if (delegates.TryGetValue(typeof(T), out tempDel)) 
            {
                // Delegates are immutable, so the combined one must be written back to the
                // dictionary.
                delegates[typeof(T)] = tempDel += internalDelegate;
            }
            else 
            {
                delegates[typeof(T)] = internalDelegate;
            }
        }

        /// <summary>
        /// Removes a listener, this can be when an object is destroyed or
        /// if the object is no longer relevant.
        /// </summary>
        public static void RemoveListener<T>(MessageDelegate<T> del) where T : Message
        {
            MessageDelegate internalDelegate;
            if (delegateLookup.TryGetValue(del, out internalDelegate)) 
            {
                MessageDelegate tempDel;
                if (delegates.TryGetValue(typeof(T), out tempDel)) 
                {
                    tempDel -= internalDelegate;

                    if (tempDel == null)
                    {
                        delegates.Remove(typeof(T));
                    } 
                    else 
                    {
                        delegates[typeof(T)] = tempDel;
                    }
                }

                delegateLookup.Remove(del);
            }
        }

        /// <summary>
        /// Dispatches a message to all that are listen to the type of msg.
        /// </summary>
        /// <param name="msg">Message.</param>
        public static void Dispatch(Message msg)
        {
            MessageDelegate del;

            // Dispatch matches the exact runtime type only. Listeners for a base message type do
            // not receive subclasses.
            if(delegates.TryGetValue(msg.GetType(), out del)) 
            {
                del(msg);
            }
        }

        /// <summary>
        /// Same as Dispatch(Message): the runtime type, not T, decides who receives it.
        /// </summary>
        /// <param name="msg">Message.</param>
        public static void Dispatch<T>(T msg) where T : Message
        {
            Dispatch((Message)msg);
        }
    }
}
