using UnityEngine;

/// <summary>
/// The card detail panels of the battle: the main one, the sub panel beside it, and the pages
/// for a follower, a spell or amulet, and skill text.
/// </summary>
public class DetailMgr
{
    private static Camera _camera;

    public DetailPanelControl DetailPanelControl { get; private set; }
    public DetailPanelControl SubDetailPanelControl { get; private set; }
    public GameObject SubDetailPanel { get; private set; }
    public GameObject DetailNormal { get; private set; }
    public GameObject DetailField { get; private set; }
    public GameObject DetailSkill { get; private set; }

    public DetailMgr(Camera camera, DetailPanelControl detailPanelControl, DetailPanelControl subDetailPanelControl, GameObject detailNormal, GameObject detailField, GameObject detailSkill)
    {
        _camera = camera;
        DetailPanelControl = detailPanelControl;
        SubDetailPanelControl = subDetailPanelControl;
        SubDetailPanel = subDetailPanelControl != null ? subDetailPanelControl.gameObject : null;
        DetailNormal = detailNormal;
        DetailField = detailField;
        DetailSkill = detailSkill;
    }

    /// <summary>The camera the panels of the current battle are drawn with, for touches on them.</summary>
    public static Camera GetCamera()
    {
        return _camera;
    }

    /// <summary>Closes the main panel if it shows the given card (or any card, for null).</summary>
    public void HideDetailPanel(BattleCardBase card)
    {
        if (DetailPanelControl != null && (card == null || DetailPanelControl._card == card))
        {
            DetailPanelControl.Hide();
        }
    }

    public void HideSubDetailPanel(BattleCardBase card)
    {
        if (SubDetailPanelControl != null && (card == null || SubDetailPanelControl._card == card))
        {
            SubDetailPanelControl.Hide();
        }
    }
}
