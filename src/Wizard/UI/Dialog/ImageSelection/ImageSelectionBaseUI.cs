namespace Wizard.UI.Dialog.ImageSelection
{
	using UnityEngine;

	/// <summary>
	/// The frame of the image selection: the panel the pages sit in, the page turning buttons,
	/// the category and page labels, and the feel of page turning.
	/// </summary>
	public class ImageSelectionBaseUI : MonoBehaviour
	{
		// ページが消えるときの移動距離と時間
		public float _pageDisappearMovingDist = 100f;
		public float _pageDisappearTime = 0.1f;
		// ページが出るときの移動距離と時間
		public float _pageAppearMovingDist = 100f;
		public float _pageAppearTime = 0.1f;
		// ページを切り替えるドラッグの距離
		public float _dragDistForChangePage = 50f;
		// ボタンを押し続けてページを切り替える時間
		public float _pressTimeForChangePage = 0.5f;

		[SerializeField]
		private UIPanel _panel;
		[SerializeField]
		private UIButton _prevPageBtn;
		[SerializeField]
		private UIButton _nextPageBtn;
		[SerializeField]
		private UILabel _categoryLabel;
		[SerializeField]
		private UILabel _pageLabel;

		/// <summary>
		/// Drags on the panel turn the pages.
		/// </summary>
		public void SetPanelCallback(UIEventListener.VoidDelegate onDragStart, UIEventListener.VectorDelegate onDrag)
		{
			UIEventListener listener = UIEventListener.Get(_panel.gameObject);
			listener.onDragStart = onDragStart;
			listener.onDrag = onDrag;
		}

		public void SetPrevPageBtnCallback(UIEventListener.BoolDelegate onPress)
		{
			UIEventListener.Get(_prevPageBtn.gameObject).onPress = onPress;
		}

		public void SetNextPageBtnCallback(UIEventListener.BoolDelegate onPress)
		{
			UIEventListener.Get(_nextPageBtn.gameObject).onPress = onPress;
		}

		public void SetActivePrevPageBtn(bool isActive)
		{
			_prevPageBtn.gameObject.SetActive(isActive);
		}

		public void SetActiveNextPageBtn(bool isActive)
		{
			_nextPageBtn.gameObject.SetActive(isActive);
		}

		public void SetCategoryLabel(string text)
		{
			_categoryLabel.text = text;
		}

		public void SetPageLabel(string text)
		{
			_pageLabel.text = text;
		}

		/// <summary>
		/// A copy of prefab in the page panel.
		/// </summary>
		public GameObject AddChildToPanel(GameObject prefab)
		{
			return NGUITools.AddChild(_panel.gameObject, prefab);
		}
	}
}
