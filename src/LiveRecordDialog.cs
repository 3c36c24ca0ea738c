using UnityEngine;

/// <summary>
/// The content of the recording and live streaming dialog, drawn at a depth of its own above
/// the dialog that holds it.
/// </summary>
public class LiveRecordDialog : MonoBehaviour
{
	private DialogBase _baseDialog;

	/// <summary>
	/// Puts the content's panels at depth and above, keeping their order.
	/// </summary>
	public void SetDepth(int depth)
	{
		UIPanel[] panels = GetComponentsInChildren<UIPanel>(true);
		int min = int.MaxValue;
		foreach (UIPanel panel in panels)
		{
			min = Mathf.Min(min, panel.depth);
		}
		foreach (UIPanel panel in panels)
		{
			panel.depth = depth + (panel.depth - min);
		}
	}

	public void SetBaseDialog(DialogBase dialog)
	{
		_baseDialog = dialog;
	}
}
