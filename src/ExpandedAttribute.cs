using UnityEngine;

/// <summary>
/// Attribute for expanding a ScriptableObject in the inspector panel.  Replaces the object field with an expandable objectfield with nested editor.
/// </summary>
public class ExpandedAttribute : PropertyAttribute 
{
	public bool ShowHeader;

	public ExpandedAttribute( bool showHeader=false )
	{
		ShowHeader = showHeader;
	}
}
