/*
 * Holds one localized string and pushes each new value to every subscribed callback.
 */
using System;

namespace SollaVik
{
    /// <summary>
    /// Local entry.
    /// </summary>
    public class LocalEntry
    {
        private string locContent;
        private Action<string> onChange;

        public LocalEntry(string content)
        {
            locContent = content;
            // A no-op delegate keeps onChange non-null, so SetContent can call it without a check.
            onChange = delegate(string str) {};
        }

        public void SetContent(string newContent)
        {
            locContent = newContent;
            onChange(locContent);
        }

        public void OnChange(Action<string> changeDelegate)
        {
            onChange += changeDelegate;
            // A new subscriber gets the current text at once, then every later change.
            changeDelegate(locContent);
        }

        public void RemoveDelegate(Action<string> changeDelegate)
        {
            onChange -= changeDelegate;

            // Removing the last delegate leaves null, so the no-op is put back.
            if(onChange == null) 
            {
                onChange = delegate(string str) {};
            }
        }

        public string content
        {
            get
            {
                return locContent;
            }
        }
    }
}
