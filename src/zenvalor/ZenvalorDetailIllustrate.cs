/*
 * Shows a texture full size over the card detail and hides it on a tap. StartIllustrateShowing
 * sets the texture and shows _root. A click on the texture calls OnCloseDetailIllustrate, which
 * hides it, clears the texture and then notifies OnExitDetailIllustrate.
 */
using System;
using UnityEngine;

namespace Zenvalor
{
	/// <summary>
	/// A card's illustration shown whole over the card detail; a tap closes it.
	/// </summary>
	public class ZenvalorDetailIllustrate : MonoBehaviour
	{
		[SerializeField]
		private GameObject _root;
		[SerializeField]
		private UITexture _illustrateTexture;

		/// <summary>Runs when the illustration has closed.</summary>
		public Action OnExitDetailIllustrate { get; set; }

		private void Awake()
		{
			UIEventListener.Get(_illustrateTexture.gameObject).onClick = g => OnCloseDetailIllustrate();
		}

		public void StartIllustrateShowing(Texture texture)
		{
			_illustrateTexture.mainTexture = texture;
			_root.SetActive(true);
		}

		public void OnCloseDetailIllustrate()
		{
			_root.SetActive(false);
			// Clearing mainTexture leaves the widget holding no reference to the texture once it
			// is closed.
			_illustrateTexture.mainTexture = null;
			if (OnExitDetailIllustrate != null)
			{
				OnExitDetailIllustrate();
			}
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("ZenvalorDetailIllustrate");
			ZenvalorDetailIllustrate widget = root.AddComponent<ZenvalorDetailIllustrate>();
			widget._root = PrefabBuilder.Child(root, "Root");
			widget._illustrateTexture = PrefabBuilder.Texture(widget._root, "Illustrate", 1280, 720);
			// The collider lets the texture receive the click that closes it.
			widget._illustrateTexture.gameObject.AddComponent<BoxCollider>();
			widget._root.SetActive(false);
			return root;
		}
	}
}
