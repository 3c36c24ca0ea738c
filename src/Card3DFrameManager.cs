using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// The frame materials of the 3D cards, one for each card kind (follower, spell, amulet), rarity
/// and phantom or not, loaded once and shared by every card drawn with it.
/// </summary>
public class Card3DFrameManager
{
	private const string FRAME_MATERIAL_FORMAT = "mt_card_frame_{0}_{1}";
	private const string PHANTOM_FRAME_MATERIAL_FORMAT = "mt_card_frame_{0}_phantom";

	private readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();

	public Material GetFrameMaterial(bool isPhantom, CardBasePrm.CharaType cardType, int rarity)
	{
		string kind = cardType.IsFollowerCard() ? "unit" : cardType.IsSpellCard() ? "spell" : "field";
		string name = isPhantom ? string.Format(PHANTOM_FRAME_MATERIAL_FORMAT, kind) : string.Format(FRAME_MATERIAL_FORMAT, kind, rarity);
		Material material;
		if (_materials.TryGetValue(name, out material) && material != null)
		{
			return material;
		}
		Cute.ResourcesManager resourcesManager = Cute.Toolbox.ResourcesManager;
		material = resourcesManager.LoadObject<Material>(resourcesManager.GetAssetTypePath(name, Cute.ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), false, false);
		_materials[name] = material;
		return material;
	}

	/// <summary>Forgets the loaded materials.</summary>
	public void Clear()
	{
		_materials.Clear();
	}
}
