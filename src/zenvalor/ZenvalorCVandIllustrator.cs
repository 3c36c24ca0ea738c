using UnityEngine;

namespace Zenvalor
{
	/// <summary>
	/// The card detail's credits: the card's voice actor and its illustrator, each row shown only
	/// when it has a name.
	/// </summary>
	public class ZenvalorCVandIllustrator : MonoBehaviour
	{
		[SerializeField]
		private UILabel _cvLabel;
		[SerializeField]
		private UILabel _illustratorLabel;

		public void SetDataInfo(string cv, string illustrator)
		{
			SetRow(_cvLabel, cv);
			SetRow(_illustratorLabel, illustrator);
		}

		private static void SetRow(UILabel label, string text)
		{
			label.text = text ?? string.Empty;
			label.gameObject.SetActive(!string.IsNullOrEmpty(text));
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("ZenvalorCVandIllustrator");
			ZenvalorCVandIllustrator widget = root.AddComponent<ZenvalorCVandIllustrator>();
			widget._cvLabel = PrefabBuilder.Label(root, "CV");
			widget._illustratorLabel = PrefabBuilder.Label(root, "Illustrator");
			return root;
		}
	}
}
