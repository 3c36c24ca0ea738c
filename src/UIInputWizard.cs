using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIInput that also runs a list when it takes the focus (onSelect) and one when it loses it
/// (onDeselect), so screens can check or tidy the text as typing ends.
/// </summary>
public class UIInputWizard : UIInput
{
	public List<EventDelegate> onSelect = new List<EventDelegate>();

	public List<EventDelegate> onDeselect = new List<EventDelegate>();

	protected override void OnSelect(bool isSelected)
	{
		bool wasSelected = selection == this;
		base.OnSelect(isSelected);
		if (isSelected)
		{
			ExecuteList(onSelect);
		}
		else if (wasSelected)
		{
			ExecuteList(onDeselect);
		}
	}

	private void ExecuteList(List<EventDelegate> list)
	{
		if (current != null || !EventDelegate.IsValid(list))
		{
			return;
		}
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = null;
		}
	}
}
