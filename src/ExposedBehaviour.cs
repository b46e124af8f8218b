using UnityEngine;

/// <summary>
/// Inherit from this class to expose fields for binding in the inspector.
/// </summary>
public abstract class ExposedBehaviour : MonoBehaviour {
}
