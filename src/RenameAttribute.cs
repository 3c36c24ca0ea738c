using UnityEngine;

/// <summary>
/// Shows a serialized field under another name in the inspector.
/// </summary>
public class RenameAttribute : PropertyAttribute
{
	public string Name { get; private set; }
	public string Tooltip { get; private set; }

	public RenameAttribute(string name)
	{
		Name = name;
	}

	public RenameAttribute(string name, string tooltip)
	{
		Name = name;
		Tooltip = tooltip;
	}
}
