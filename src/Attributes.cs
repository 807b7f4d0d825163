/*
 * Declares attributes that carry no behaviour of their own, used as markers; the PropertyAttribute
 * subclasses can be matched by Unity property drawers.
 */
using UnityEngine;
using System;

public class TimeAttribute : PropertyAttribute
{
    public TimeAttribute()
    {
    }
}

public class UseInInspector : Attribute
{
    public UseInInspector()
    {
    }
}

public class IslandParentSelectionAttributte : PropertyAttribute
{
	public IslandParentSelectionAttributte()
	{
	}
}

public class IslandSelectionAttribute : PropertyAttribute
{
    public IslandSelectionAttribute()
    {
    }
}

public class GameSelectionAttribute : PropertyAttribute
{
    /// <summary>
    /// Name of another property, given once through the constructor, that this selection depends
    /// on.
    /// </summary>
    public string IslandProperty { get; private set; }

    public GameSelectionAttribute(string islandProperty)
    {
        IslandProperty = islandProperty;
    }
}

public class ReadOnlyInInspectorAttribute : Attribute
{
    public ReadOnlyInInspectorAttribute()
    {
    }
}

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class NonSerializedPropertyAttribute : Attribute
{
    public NonSerializedPropertyAttribute() { }
}
