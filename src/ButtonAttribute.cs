/*
 * Method attribute whose Mode defaults to Allways; as a plain Attribute, code must find it by
 * reflection.
 */
using System;

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute.Mode mode;

        public ButtonAttribute(ButtonAttribute.Mode mode = ButtonAttribute.Mode.Allways)
        {
            this.mode = mode;
        }

        public enum Mode
        {
            Allways,
            PlayOnly,
            EditorOnly,
        }
    }
