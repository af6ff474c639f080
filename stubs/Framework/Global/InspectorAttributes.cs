// Stand-in for the studio framework's inspector attributes (framework not available here). They only drive the
// editor's inspector, so they just keep their arguments. Global namespace: the game uses them both without a
// framework import and under Galnefen.Attributes / Vodeo.Attributes.
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class ShowIfBoolAttribute : Attribute
{
    public readonly string field;

    public ShowIfBoolAttribute(string field)
    {
        this.field = field;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class HideIfBoolAttribute : Attribute
{
    public readonly string field;

    public HideIfBoolAttribute(string field)
    {
        this.field = field;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class ShowIfEnumAttribute : Attribute
{
    public readonly string field;
    public readonly string[] values;

    public ShowIfEnumAttribute(string field, params string[] values)
    {
        this.field = field;
        this.values = values;
    }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
public class HideIfEnumAttribute : Attribute
{
    public readonly string field;
    public readonly string[] values;

    public HideIfEnumAttribute(string field, params string[] values)
    {
        this.field = field;
        this.values = values;
    }
}

// Marks a reference the inspector reports when it is left empty.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class RequireReferenceAttribute : Attribute
{
}

// Shows a string field as a tag picker.
[AttributeUsage(AttributeTargets.Field)]
public class GameObjectTagAttribute : Attribute
{
}
