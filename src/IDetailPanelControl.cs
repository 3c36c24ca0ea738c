using System;
using System.Collections.Generic;

/// <summary>
/// A card detail panel of the battle, as the battle views drive it: the keyword buttons of the
/// panels shown, and what runs once when it hides.
/// </summary>
public interface IDetailPanelControl
{
	event Action OnHideOneTime;

	void SetKeyBtnActive(List<bool> hasKeyword);
}
