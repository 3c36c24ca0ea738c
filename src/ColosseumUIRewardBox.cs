/*
 * Shows the colosseum reward box. Init picks the current and next box sprites from the win count
 * and decides whether the next box is still reachable. OpenBox blocks touches and the back key
 * while it runs, loads the treasure effect, then slides the box and swaps it for the effect. It
 * calls the caller's end action before unblocking input. The paths it loads are appended to the
 * inLoadAssetList passed in by the caller.
 */
using Cute;
using static Cute.ResourcesManager;
using static Cute.Toolbox;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColosseumUIRewardBox : MonoBehaviour
{
    [SerializeField]
    private GameObject _nowRewardRoot;            // 現在報酬ボックスのグループ
    [SerializeField]
    private GameObject _nextRewardRoot;           // 次報酬ボックスのグループ
    [SerializeField]
    private GameObject _arrowObject;              // 矢印のスプライト
    [SerializeField]
    private UISprite _nowBoxSprite;               // 現在の報酬ボックスのスプライト
    [SerializeField]
    private UISprite _nextBoxSprite;              // 次の報酬ボックスのスプライト
    [SerializeField]
    private GameObject _nowBoxTitleLabelRoot;     // 現在の報酬ボックスのタイトルラベル
    [SerializeField]
    private GameObject _notColliderObject;        // コロセウムの演出用ノンコライダー
    [SerializeField]
    private UILabel _nowGetLabel;                 // 現在入手ラベル
    [SerializeField]
    private UILabel _nextGetLabel;                // 次入手ラベル

    public void Init()
    {
        ArenaColosseum colosseumData = Wizard.Data.ArenaData.ColosseumData;
        var systemText = Wizard.Data.SystemText;
        gameObject.SetActive(true);
        _notColliderObject.SetActive(false);

        var battleCount = colosseumData.BattleResultList.Count;
        var winBattleNum = colosseumData.WinBattleNum;
        // Losses are the battles that were not won. BoxGradeList is indexed by wins, so it needs
        // an entry at winBattleNum, and also at winBattleNum + 1 while battles remain.
        var loseBattleNum = battleCount - winBattleNum;
        var isLoseZero = loseBattleNum == 0;

        // Sprite numbers are the grade minus one, two digits wide: grade 3 gives
        // box_2pick_02_close.
        _nowBoxSprite.spriteName = string.Format("box_2pick_{0}_close", (colosseumData.BoxGradeList[winBattleNum] - 1).ToString("00"));
        if (battleCount < colosseumData.BattleMax)
            _nextBoxSprite.spriteName = string.Format("box_2pick_{0}_close", (colosseumData.BoxGradeList[winBattleNum + 1] - 1).ToString("00"));
        _nowGetLabel.text = systemText.Get("Colosseum_0089");
        var isFinalRound = colosseumData.IsFinalRound();
        // Example: in the final round, with BattleMax 5, 4 battles played and no losses, the
        // final-battle next label is shown; any loss gives the regular one.
        if ((isFinalRound & (battleCount + 1 == colosseumData.BattleMax)) & isLoseZero)
            _nextGetLabel.text = systemText.Get("Colosseum_0091");
        else
            _nextGetLabel.text = systemText.Get("Colosseum_0090");

        // Once every battle is played, or the final round's losses reach the elimination count,
        // only the current box is shown; a final round with no losses gets its own current label.
        if (battleCount == colosseumData.BattleMax || (isFinalRound && loseBattleNum >= colosseumData.FinalRoundEliminateCount))
        {
            _nowRewardRoot.SetActive(true);
            _nextRewardRoot.SetActive(false);
            _arrowObject.SetActive(false);
            if (isFinalRound)
            {
                if (isLoseZero)
                    _nowGetLabel.text = systemText.Get("Colosseum_0091");
                else
                    _nowGetLabel.text = systemText.Get("Arena_0028");
            }
            else
            {
                _nowGetLabel.text = systemText.Get("Arena_0028");
            }
        }
    }

    public IEnumerator OpenBox(List<string> inLoadAssetList, Action inEndAction)
    {
        var colosseumData = Wizard.Data.ArenaData.ColosseumData;
        _notColliderObject.SetActive(true);
        GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;

        var loadList = new List<string>();
        // The effect name uses the grade itself, not the grade minus one that the sprite uses.
        var format = colosseumData.IsSpecialMode ? "cmn_arena_treasure_gp_{0}" : "cmn_arena_treasure_{0}";
        var loadEffectName = string.Format(format, colosseumData.BoxGradeList[colosseumData.WinBattleNum]);
        loadList.Add(Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName, AssetLoadPathType.Effect2D));

        // The group load is awaited before the paths are added to the caller's list and before the
        // effect is instantiated from the loaded asset.
        yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(loadList));
        inLoadAssetList.AddRange(loadList);

        // The effect is parented to the box at its local origin and kept hidden until the box has
        // slid over.
        var tresureEffectObject = Instantiate(Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(loadEffectName, AssetLoadPathType.Effect2D, true), true) as GameObject);
        tresureEffectObject.transform.SetParent(_nowBoxSprite.gameObject.transform);
        tresureEffectObject.transform.localPosition = Vector3.zero;
        inLoadAssetList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(tresureEffectObject));
        tresureEffectObject.SetActive(false);

        _arrowObject.SetActive(false);
        _nextRewardRoot.SetActive(false);
        _nowBoxTitleLabelRoot.SetActive(false);

        // The box slides to local x 175 over 0.5 s. The 1 s wait covers the slide before the
        // sprite is hidden and the effect is shown, and the 2.5 s after that let the effect play.
        iTween.MoveTo(_nowBoxSprite.gameObject, iTween.Hash("position", new Vector3(175f, 0f, 0f), "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_2PICK_BOX_OPEN);
        yield return new WaitForSeconds(1f);
        _nowBoxSprite.enabled = false;
        tresureEffectObject.SetActive(true);
        yield return new WaitForSeconds(2.5f);

        // The end action runs before touches and the back key are unblocked.
        inEndAction.Invoke();
        _notColliderObject.SetActive(false);
        GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
    }
}
