using System;
using UnityEngine;

/// <summary>
/// Marks a serialized field as holding a component of the type given, in the inspector; with
/// isRequired the field must be set.
/// </summary>
public class TypeRefAttribute : PropertyAttribute
{
	public Type Type { get; private set; }
	public bool IsRequired { get; private set; }

	public TypeRefAttribute(Type type, bool isRequired = false)
	{
		Type = type;
		IsRequired = isRequired;
	}
}
