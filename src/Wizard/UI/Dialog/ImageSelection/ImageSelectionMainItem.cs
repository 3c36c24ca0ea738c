namespace Wizard.UI.Dialog.ImageSelection
{
	using UnityEngine;

	/// <summary>
	/// An item of an image selection page: its image (a texture, or a sprite in its place), name,
	/// texts, and the marks of a new and of the selected item.
	/// </summary>
	public class ImageSelectionMainItem : MonoBehaviour
	{
		[SerializeField]
		private BoxCollider _collider;
		[SerializeField]
		private UITexture _mainTexture;
		[SerializeField]
		private UISprite _mainSprite;
		[SerializeField]
		private UILabel _nameLabel;
		[SerializeField]
		private UILabel[] _textLabels;
		[SerializeField]
		private GameObject _newMark;
		[SerializeField]
		private GameObject _selectMark;

		public void SetColliderCallback(UIEventListener.VoidDelegate onClick, UIEventListener.VoidDelegate onDragStart, UIEventListener.VectorDelegate onDrag)
		{
			UIEventListener listener = UIEventListener.Get(_collider.gameObject);
			listener.onClick = onClick;
			listener.onDragStart = onDragStart;
			listener.onDrag = onDrag;
		}

		public void SetActiveMainSprite(bool isActive)
		{
			_mainSprite.gameObject.SetActive(isActive);
		}

		public void SetMainTexture(Texture texture)
		{
			_mainTexture.mainTexture = texture;
			_mainTexture.gameObject.SetActive(texture != null);
		}

		public void SetName(string name)
		{
			_nameLabel.text = name;
		}

		/// <summary>
		/// Fills the text labels in order; labels past the texts are emptied.
		/// </summary>
		public void SetTexts(string[] texts)
		{
			for (int i = 0; i < _textLabels.Length; i++)
			{
				_textLabels[i].text = texts != null && i < texts.Length ? texts[i] : string.Empty;
			}
		}

		public void SetActiveNewMark(bool isActive)
		{
			_newMark.SetActive(isActive);
		}

		public void SetActiveSelectMark(bool isActive)
		{
			_selectMark.SetActive(isActive);
		}
	}
}
