using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// Makes the card objects of a card list, and the materials every card shares. A card's
	/// picture loads in the background; Update puts each one on its card once it has loaded.
	/// </summary>
	public abstract class CardCreatorBase
	{
		private const string CLASS_ICON_MATERIAL_NAME = "mt_class_icon";
		private const string CLASS_ICON_TEXTURE_FORMAT = "class_icon_{0:00}";

		private static readonly Dictionary<CardBasePrm.ClanType, Material> _sharedClassIconMaterials = new Dictionary<CardBasePrm.ClanType, Material>();

		private class PendingTexture
		{
			public UITexture Texture;
			public string Path;
		}

		private readonly List<PendingTexture> _pendingTextures = new List<PendingTexture>();

		/// <summary>Makes the object showing the card under parent, at the scale given.</summary>
		public abstract GameObject Create(int cardId, Transform parent, UITexture sleeveOriginal, float scale, IFormatBehavior formatBehavior);

		/// <summary>
		/// The material of a class's icon, made once for each class and shared by every card of it.
		/// </summary>
		public static Material GetSharedClassIconMaterial(CardBasePrm.ClanType clan)
		{
			Material material;
			if (_sharedClassIconMaterials.TryGetValue(clan, out material) && material != null)
			{
				return material;
			}
			Cute.ResourcesManager resourcesManager = Cute.Toolbox.ResourcesManager;
			Material source = resourcesManager.LoadObject<Material>(resourcesManager.GetAssetTypePath(CLASS_ICON_MATERIAL_NAME, Cute.ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), false, false);
			material = source != null ? new Material(source) : new Material(Shader.Find("Unlit/Transparent Colored"));
			material.mainTexture = resourcesManager.LoadObject<Texture>(resourcesManager.GetAssetTypePath(string.Format(CLASS_ICON_TEXTURE_FORMAT, (int)clan), Cute.ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), false, false);
			_sharedClassIconMaterials[clan] = material;
			return material;
		}

		/// <summary>
		/// Draws the class character's mesh in the centre with its base material, and its frame over
		/// it when there is one.
		/// </summary>
		public static void SetupClassMaterialToCenterCharacterMesh(Renderer renderer, Material baseMaterial, Material frameMaterial)
		{
			if (renderer == null)
			{
				return;
			}
			renderer.sharedMaterials = frameMaterial != null ? new Material[] { baseMaterial, frameMaterial } : new Material[] { baseMaterial };
		}

		/// <summary>The picture of the card: spells, fields and chant fields have their own folder.</summary>
		protected static string GetCardTexturePath(CardParameter card)
		{
			bool isSpell = card.CharType == CardBasePrm.CharaType.SPELL || card.CharType == CardBasePrm.CharaType.CHANT_FIELD || card.CharType == CardBasePrm.CharaType.FIELD;
			Cute.ResourcesManager.AssetLoadPathType type = isSpell ? Cute.ResourcesManager.AssetLoadPathType.SpellCardTextures : Cute.ResourcesManager.AssetLoadPathType.UnitCardTextures;
			return Cute.Toolbox.ResourcesManager.GetAssetTypePath(card.ResourceCardId.ToString(), type);
		}

		/// <summary>Starts loading the picture at path; Update puts it on the texture.</summary>
		protected void RequestTexture(UITexture texture, string path)
		{
			if (texture == null || string.IsNullOrEmpty(path))
			{
				return;
			}
			_pendingTextures.RemoveAll(x => x.Texture == texture);
			_pendingTextures.Add(new PendingTexture { Texture = texture, Path = path });
			if (!Cute.Toolbox.ResourcesManager.CardListAssetPathList.Contains(path))
			{
				Cute.Toolbox.ResourcesManager.CardListAssetPathList.Add(path);
			}
			Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(path);
		}

		/// <summary>
		/// Puts the pictures that have loaded on their cards; a card destroyed meanwhile is dropped.
		/// </summary>
		public void Update()
		{
			for (int i = _pendingTextures.Count - 1; i >= 0; i--)
			{
				PendingTexture pending = _pendingTextures[i];
				if (pending.Texture == null)
				{
					_pendingTextures.RemoveAt(i);
					continue;
				}
				Texture texture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(pending.Path, false, false);
				if (texture != null)
				{
					pending.Texture.mainTexture = texture;
					_pendingTextures.RemoveAt(i);
				}
			}
		}

		/// <summary>Forgets the pictures still loading.</summary>
		public void Clear()
		{
			_pendingTextures.Clear();
		}
	}
}
