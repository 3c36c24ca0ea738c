using UnityEngine;

/// <summary>
/// Shows a serialized field under another name in the inspector.
/// </summary>
public class RenameAttribute : PropertyAttribute
{
	public string Name { get; private set; }

	public RenameAttribute(string name)
	{
		Name = name;
	}
}
