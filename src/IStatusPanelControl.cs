/*
 * Declares what a side's status panel must offer: setting it up against a BattleManagerBase,
 * showing and hiding it, setting the play point, evolution point, deck, hand and cemetery figures,
 * and animating their changes.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

/// <summary>
/// A side's status panel: play points, evolution points, and the counts of deck, hand and cemetery.
/// </summary>
public interface IStatusPanelControl
{
    Vector3 EpPanelOffScreenPosition { get; }
    void SetUp(BattleManagerBase battleMgr);
    void ShowStatus();
    void ShowStatusPanelOnBattle();
    void ShowStatusPanelAlways();
    void HideStatusPanelAlways();
    void ShowPpEp(bool isNotEPMax3, bool fixDirection = false);
    void HideUI();
    void SetDeck(int num);
    void SetGrave(int num);
    void SetHandCount(int num);
    void SetPp(int num, int max);
    void PlayIncreasePpAnimation(int oldPp, int newPp);
    void SetEp(int evo, int cnt);
    /// <summary>
    /// The evolution point animations return a VfxBase to the caller, while PlayIncreasePpAnimation
    /// returns nothing.
    /// </summary>
    VfxBase PlayIncreaseMaxEpAnimation(int oldMaxEp, int newMaxEp);
    VfxBase PlayIncreaseUsableEpAnimation(int oldUsableEpAmount, int amountOfUsableEpGained, int maxEp);
    VfxBase PlayDecreaseUsableEpAnimation(int oldUsableEpAmount, int usedEp);
    void ChangeColor(Color color, float time);
    Transform GetClassInfoAnchor();
    GameObject GetPPPanel();
    GameObject GetEPIcon();
}
