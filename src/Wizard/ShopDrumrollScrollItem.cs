using UnityEngine;

namespace Wizard
{
	/// <summary>One item of the shop's drumroll: the series image, the new and prerelease marks and a badge.</summary>
	public class ShopDrumrollScrollItem : MonoBehaviour
	{
		[SerializeField]
		private UITexture _texture = null;
		[SerializeField]
		private GameObject _newMark = null;
		[SerializeField]
		private GameObject _prereleaseMark = null;
		[SerializeField]
		private GameObject _badge = null;

		public void SetItem(ShopDrumrollScrollManager.DrumrollItem item)
		{
			if (_texture != null)
			{
				_texture.mainTexture = item.Texture;
			}
			SetActive(_newMark, item.IsNew);
			SetActive(_prereleaseMark, item.IsPrerelease);
			SetActiveBadge(false);
		}

		/// <summary>The badge telling the player holds tickets for it.</summary>
		public void SetActiveBadge(bool isActive)
		{
			SetActive(_badge, isActive);
		}

		private static void SetActive(GameObject obj, bool isActive)
		{
			if (obj != null)
			{
				obj.SetActive(isActive);
			}
		}
	}
}
