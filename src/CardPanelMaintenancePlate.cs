using UnityEngine;

/// <summary>
/// The plate laid over a menu button while its function is under maintenance: a sprite and the
/// maintenance text, drawn over the button's own widgets.
/// </summary>
public class CardPanelMaintenancePlate : MonoBehaviour
{
	[SerializeField]
	private UISprite _plateSprite = null;
	[SerializeField]
	private UILabel _label = null;

	/// <summary>Draws the plate at depth, its text one above.</summary>
	public void SetDepth(int depth)
	{
		if (_plateSprite != null)
		{
			_plateSprite.depth = depth;
		}
		if (_label != null)
		{
			_label.depth = depth + 1;
		}
	}

	/// <summary>The plate's width, its depth, and the size of its text.</summary>
	public void NtSetMaintenanceSize(int width, int depth, int fontSize)
	{
		if (_plateSprite != null)
		{
			_plateSprite.width = width;
		}
		if (_label != null)
		{
			_label.width = width;
			_label.fontSize = fontSize;
		}
		SetDepth(depth);
	}
}
