// Stands in for FullInspector: inspector-only attributes (inert) and the BaseBehavior base class.
using System;
using UnityEngine;

namespace FullInspector
{
    public class BaseBehavior : MonoBehaviour
    {
        /// <summary>
        /// Empty here; FullInspector's Awake restores the object's serialized state, so subclasses
        /// calling base.Awake get nothing from it.
        /// </summary>
        protected virtual void Awake()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ShowInInspectorAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorDisabledAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotSerializedAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorShowIfAttribute : Attribute
    {
        public InspectorShowIfAttribute(string conditionalMemberName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public InspectorHideIfAttribute(string conditionalMemberName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public InspectorHeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorTextAreaAttribute : Attribute
    {
        public InspectorTextAreaAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InspectorCollectionRotorzFlagsAttribute : Attribute
    {
        public bool ShowIndices;
    }
}
