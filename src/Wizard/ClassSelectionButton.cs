using System;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A class's button of the deck creation menus: the class character's picture and the class's
	/// name, darkened when another class is picked, greyed and deaf to taps when the class may not
	/// be picked, with a new mark.
	/// </summary>
	public class ClassSelectionButton : MonoBehaviour
	{
		[SerializeField]
		private UITexture _charaTexture;
		[SerializeField]
		private UILabel _classNameLabel;
		[SerializeField]
		private GameObject _darkMask;
		[SerializeField]
		private GameObject _newMark;

		public ClassCharacterMasterData Data { get; private set; }
		public bool IsDisable { get; private set; }

		public void Init(ClassCharacterMasterData data, Texture texture, Action<ClassSelectionButton> onClick, bool isDarkMask, bool isDisable, bool isNew)
		{
			Data = data;
			IsDisable = isDisable;
			_charaTexture.mainTexture = texture;
			_classNameLabel.text = data._className;
			SetDarkMaskVisible(isDarkMask);
			_newMark.SetActive(isNew);
			UIManager.SetObjectToGrey(gameObject, isDisable);
			UIEventListener.Get(gameObject).onClick = g =>
			{
				if (!IsDisable && onClick != null)
				{
					onClick(this);
				}
			};
		}

		public void SetDarkMaskVisible(bool isVisible)
		{
			_darkMask.SetActive(isVisible);
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("ClassSelectionButton");
			root.AddComponent<BoxCollider>();
			root.AddComponent<UIButton>();
			ClassSelectionButton button = root.AddComponent<ClassSelectionButton>();
			button._charaTexture = PrefabBuilder.Texture(root, "Chara", 160, 220);
			button._classNameLabel = PrefabBuilder.Label(root, "ClassName");
			button._darkMask = PrefabBuilder.Child(root, "DarkMask");
			button._newMark = PrefabBuilder.Child(root, "New");
			button._darkMask.SetActive(false);
			return root;
		}
	}
}
