using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIButton that also runs onPress when a touch goes down on it and onRelease when that touch
/// lets go, for buttons that show something only while held.
/// </summary>
public class WizardUIButton : UIButton
{
	public List<EventDelegate> onPress = new List<EventDelegate>();

	public List<EventDelegate> onRelease = new List<EventDelegate>();

	private bool _isPressing = false;

	protected override void OnPress(bool isPressed)
	{
		base.OnPress(isPressed);
		if (isPressed)
		{
			if (!isEnabled)
			{
				return;
			}
			_isPressing = true;
			EventDelegate.Execute(onPress);
		}
		else if (_isPressing)
		{
			// A press that began while enabled is always released, even if the button was
			// disabled meanwhile, so nothing stays shown.
			_isPressing = false;
			EventDelegate.Execute(onRelease);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (_isPressing)
		{
			_isPressing = false;
			EventDelegate.Execute(onRelease);
		}
	}
}
