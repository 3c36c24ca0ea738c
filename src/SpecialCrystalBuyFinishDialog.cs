/*
 * Makes the dialog shown once a purchase finishes. BuildPrefab builds a bare object holding the
 * component and its two labels, and Create instantiates such a prefab inside a medium dialog with
 * only an OK button, filling in the product text and the purchase count.
 */
using UnityEngine;
using Wizard;

/// <summary>
/// The dialog after the special crystal offer was bought: the product bought, and how many more
/// times it may be bought.
/// </summary>
public class SpecialCrystalBuyFinishDialog : MonoBehaviour
{
	[SerializeField]
	private UILabel _messageLabel;
	[SerializeField]
	private UILabel _purchaseCountLabel;

	public static DialogBase Create(GameObject prefab, string productName, int purchaseCount)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		SpecialCrystalBuyFinishDialog content = Instantiate(prefab).GetComponent<SpecialCrystalBuyFinishDialog>();
		// The product name is put into the Shop_0022 system text.
		content._messageLabel.text = Data.SystemText.Get("Shop_0022", productName);
		content._purchaseCountLabel.text = purchaseCount.ToString();
		// The count label is shown only for counts above 0, so a count of 0 or less hides it.
		content._purchaseCountLabel.gameObject.SetActive(purchaseCount > 0);
		dialog.SetObj(content.gameObject);
		return dialog;
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("SpecialCrystalBuyFinishDialog");
		SpecialCrystalBuyFinishDialog dialog = root.AddComponent<SpecialCrystalBuyFinishDialog>();
		// The labels are stored in the serialized fields, so instances made from this object have
		// them set.
		dialog._messageLabel = PrefabBuilder.Label(root, "Message");
		dialog._purchaseCountLabel = PrefabBuilder.Label(root, "PurchaseCount");
		return root;
	}
}
