using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the materials of a card's model in place: its frame, its art and the icon of its class,
/// in the order of the card mesh's parts. The class icons are loaded once and shared.
/// </summary>
public class CardCreatorBase
{
    /// <summary>Where the class icon of a class is, by the class's number.</summary>
    public const string CLASS_ICON_MATERIAL_PATH = "Material/Card/ClassIcon_{0}";
    /// <summary>The card mesh's parts: frame, art, class icon.</summary>
    protected const int FRAME_MATERIAL_INDEX = 0;
    protected const int CARD_MATERIAL_INDEX = 1;
    protected const int CLASS_ICON_MATERIAL_INDEX = 2;

    private static readonly Dictionary<CardBasePrm.ClanType, Material> _classIconMaterials = new Dictionary<CardBasePrm.ClanType, Material>();

    /// <summary>The class icon shown on the cards of a class.</summary>
    public static Material GetSharedClassIconMaterial(CardBasePrm.ClanType clan)
    {
        Material material;
        if (!_classIconMaterials.TryGetValue(clan, out material) || material == null)
        {
            material = Cute.Toolbox.ResourcesManager.LoadObject<Material>(string.Format(CLASS_ICON_MATERIAL_PATH, (int)clan));
            _classIconMaterials[clan] = material;
        }
        return material;
    }

    /// <summary>The leader in the middle of the field: its body, and its frame when it has one.</summary>
    public static void SetupClassMaterialToCenterCharacterMesh(MeshRenderer meshRenderer, Material baseMaterial, Material frameMaterial)
    {
        if (meshRenderer == null)
        {
            return;
        }
        meshRenderer.sharedMaterials = frameMaterial != null ? new[] { baseMaterial, frameMaterial } : new[] { baseMaterial };
    }

    /// <summary>Puts the art and the class icon on the card mesh under the card's object, keeping its frame.</summary>
    protected static void SetupCardMaterialToCardMesh(Transform cardObj, Wizard.CardParameter parameter, Material cardMaterial)
    {
        if (cardObj == null)
        {
            return;
        }
        foreach (var renderer in cardObj.GetComponentsInChildren<Renderer>(true))
        {
            var materials = renderer.sharedMaterials;
            if (materials.Length <= CARD_MATERIAL_INDEX)
            {
                continue;
            }
            materials[CARD_MATERIAL_INDEX] = cardMaterial;
            if (materials.Length > CLASS_ICON_MATERIAL_INDEX)
            {
                materials[CLASS_ICON_MATERIAL_INDEX] = GetSharedClassIconMaterial(parameter.Clan);
            }
            renderer.sharedMaterials = materials;
        }
    }
}

/// <summary>The materials of a follower card's model.</summary>
public class UnitCardCreator : CardCreatorBase
{
    public static void SetupUnitCardMaterialToCardMesh(Transform cardObj, Wizard.CardParameter parameter, Material cardMaterial)
    {
        SetupCardMaterialToCardMesh(cardObj, parameter, cardMaterial);
    }
}

/// <summary>The materials of an amulet's model.</summary>
public class FieldCardCreator : CardCreatorBase
{
    public static void SetupFieldCardMaterialToCardMesh(Transform cardObj, Wizard.CardParameter parameter, Material cardMaterial)
    {
        SetupCardMaterialToCardMesh(cardObj, parameter, cardMaterial);
    }
}

/// <summary>The model of a leader, from its loaded prefab.</summary>
public class ClassCardCreator : CardCreatorBase
{
    private readonly GameObject _prefab;

    public ClassCardCreator(GameObject prefab)
    {
        _prefab = prefab;
    }

    /// <summary>The leader's model to clone into the field (an empty one when the prefab is missing).</summary>
    public GameObject LoadRootObject()
    {
        return _prefab != null ? _prefab : new GameObject("ClassCharacter");
    }
}
