/*
 * Attribute for fields and properties that names a graph and carries the string values given after
 * the name.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class GraphAttribute : Attribute
{
    public readonly string GraphName;

    public GraphAttribute(string graphName, params string[] values)
    {
        GraphName = graphName;
        Values = values;
    }

    public string[] Values { get; set; }
}
