using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The frame materials of the 3D cards of the screens (card detail and the like): the frame
/// material of the card's kind, with the frame texture of its kind and rarity, made once and
/// shared. Names as the card frame assets have them: "UnitCardFrameSpecularMat" and
/// "tx_Card_Unit_n_4" (kind Unit, Spell or Field; rarity 1 to 4).
/// </summary>
public class Card3dFrameManager
{
	private readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();

	/// <summary>
	/// The frame of a card of the kind and rarity; phantom cards (made in battle, never owned)
	/// have the same frames. Null when the assets are not there.
	/// </summary>
	public Material GetFrameMaterial(bool isPhantom, CardBasePrm.CharaType cardType, int rarity)
	{
		string kind = cardType.IsSpellCard() ? "Spell" : (cardType.IsAmuletCard() ? "Field" : "Unit");
		string key = kind + "_" + rarity;
		Material material;
		if (_materials.TryGetValue(key, out material) && material != null)
		{
			return material;
		}
		Cute.ResourcesManager rm = Cute.Toolbox.ResourcesManager;
		Material source = rm.LoadObject<Material>(rm.GetAssetTypePath(kind + "CardFrameSpecularMat", Cute.ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), true);
		if (source == null)
		{
			return null;
		}
		material = new Material(source);
		Texture texture = rm.LoadObject<Texture>(rm.GetAssetTypePath("tx_Card_" + kind + "_n_" + rarity, Cute.ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		if (texture != null)
		{
			material.mainTexture = texture;
		}
		_materials[key] = material;
		return material;
	}
}
