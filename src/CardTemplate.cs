using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parts of a card's object: the card and amulet meshes, the labels of cost, attack, life and
/// name (hand and field versions), the skill icon, the frame effects and the colliders.
/// </summary>
public class CardTemplate : MonoBehaviour
{
    public GameObject CardWrapObjTemp;
    public BoxCollider Collider;
    public Collider NotCancelCollider;

    public MeshRenderer CardNormalTemp;
    public MeshRenderer NormalCardBaseMeshTemp;
    public MeshRenderer FieldNormalMeshTemp;
    public MeshRenderer FieldEvolMeshTemp;
    public LODGroup CardNormalLodGroup;

    /// <summary>Labels of the card as it is held.</summary>
    public UILabel NormalCostLabelTemp;
    public UILabel NormalAtkLabelTemp;
    public UILabel NormalLifeLabelTemp;
    public UILabel NormalNameLabelTemp;

    /// <summary>Labels of the card on the field.</summary>
    public UILabel AtkLabelTemp;
    public UILabel LifeLabelTemp;

    public Transform SkillIconTemp;

    public GameObject FrameEffectNormal;
    public GameObject FrameEffectEvolve;
    public GameObject FrameEffectHandCard;
    public Renderer[] FrameEffectHandRenderer = new Renderer[0];
    public GameObject _spellBoostFrameEffect;

    public void HideNameLabel()
    {
        SetLabelEnabled(NormalNameLabelTemp, false);
    }

    public void ShowNameLabel()
    {
        SetLabelEnabled(NormalNameLabelTemp, true);
    }

    /// <summary>Hides (or shows again) what the card says: its cost, attack, life and name.</summary>
    public void HideOrShowCardDetail(bool isHide)
    {
        foreach (var label in new[] { NormalCostLabelTemp, NormalAtkLabelTemp, NormalLifeLabelTemp, NormalNameLabelTemp })
        {
            SetLabelEnabled(label, !isHide);
        }
        if (SkillIconTemp != null)
        {
            SkillIconTemp.gameObject.SetActive(!isHide);
        }
    }

    private static void SetLabelEnabled(UILabel label, bool isEnabled)
    {
        if (label != null)
        {
            label.enabled = isEnabled;
        }
    }
}
