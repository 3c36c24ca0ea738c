/*
 * Replays a recorded battle using the spectator play-card behaviour, but only the player's side of
 * each selection animation is reproduced. Each override here checks isPlayer and either forwards
 * to WatchPlayCardAction or does nothing, so the opponent's targeting, choice, fusion and cancel
 * animations are dropped. Choice completion does not run the base completion step. It replaces the
 * shared CompleteChoiceDataIns and then overrides the choice list.
 */
using System.Collections.Generic;

/// <summary>
/// バトルリプレイ動作クラス
/// </summary>
public class ReplayPlayCardAction : WatchPlayCardAction
{
    public ReplayPlayCardAction(
            BattleManagerBase battleMgr,
            OperateMgr operateMgr,
            NetworkBattleData networkBattleData
        )
            : base(
                  battleMgr,
                  operateMgr,
                  networkBattleData
            )
    {
    }


    #region カード選択動作バトルアニメーション
    /// <summary>
    /// 対象選択型スキル 通常、連携時の選択アニメーションを再現する
    /// </summary>
    /// <param name="actingCardIndex">使用したカードのインデックス</param>
    /// <param name="isPlayer"></param>
    public override void StartSelect(int actingCardIndex, bool isPlayer = true)
    {
        // The opponent's selection starts are not animated in replay; when isPlayer is false
        // nothing is registered.
        if (isPlayer)
        {
            base.StartSelect(actingCardIndex, isPlayer);
        }
    }

    /// <summary>
    /// 選択カード選択開始バトルアニメーションを再現する
    /// </summary>
    /// <param name="actingCardIndex">使用したカードのサーバーIndex</param>
    /// <param name="isPlayer"></param>
    public override void StartChoiceSelect(int actingCardIndex, bool isPlayer = true)
    {
        if(isPlayer)
        {
            base.StartChoiceSelect(actingCardIndex, isPlayer);
        }
    }

    /// <summary>
    /// Fusion start, ingredient picks and completion all follow the same player-only rule, so an
    /// opponent fusion leaves no animation.
    /// </summary>
    public override void StartSelectFusion(int actingCardIndex, bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.StartSelectFusion(actingCardIndex, isPlayer);
        }
    }

    public override void SelectFusionIngredientCard(int cardIndex, bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.SelectFusionIngredientCard(cardIndex, isPlayer);
        }
    }

    public override void CompleteSelectFusionIngredientCard(bool isPlayer)
    {
        if (isPlayer)
        {
            base.CompleteSelectFusionIngredientCard(isPlayer);
        }
    }

    /// <summary>
    /// Cancels are forwarded only for the player, so no cancel is replayed for a selection that was
    /// never shown.
    /// </summary>
    public override void CancelSelect(bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.CancelSelect(isPlayer);
        }
    }

    public override void CancelChoiceSelect(bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.CancelChoiceSelect(isPlayer);
        }
    }

    /// <summary>
    /// Target picks replay only for the player; isSelfCard and isEvolve are passed through
    /// unchanged.
    /// </summary>
    public override void SelectCard(int selectedCardIndex, bool isSelfCard, bool isEvolve, bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.SelectCard(selectedCardIndex, isSelfCard, isEvolve, isPlayer);
        }
    }

    /// <summary>
    /// 対象カードセレクト完了時の演出を再現する
    /// </summary>
    /// <param name="selectedCardIndex">選択したカードのインデックス</param>
    /// <param name="isSelfCard">自分のカードか</param>
    /// <param name="isEvolve">進化か</param>
    public override void CompleteSelectCard(int selectedCardIndex, bool isSelfCard, bool isEvolve, bool isPlayer = true)
    {
        if (isPlayer)
        {
            base.CompleteSelectCard(selectedCardIndex, isSelfCard, isEvolve, isPlayer);
        }
    }

    /// <summary>
    /// 選択カード選択完了時の選択カードアニメーションを再現する
    /// </summary>
    /// <param name="selectedChoiceCardId">選択した選択カードのserverId</param>
    /// <param name="isEvolve">進化か</param>
    public override void SelectChoiceCard(int selectedChoiceCardId, bool isEvolve = false, bool isPlayer = true, bool isComplete = false)
    {
        // This override also needs isComplete, so intermediate choice picks are ignored and only
        // the final pick is animated. The & evaluates both flags, which gives the same result as
        // && for plain bools.
        if (isPlayer & isComplete)
        {
            base.SelectChoiceCard(selectedChoiceCardId, isEvolve, isPlayer, isComplete);
        }
    }

    /// <summary>
    /// 選択カード選択完了時の選択カードアニメーションを再現する
    /// </summary>
    /// <param name="choiceIdList">選択カードのserverIdリスト</param>
    /// <param name="isEvolveTargetSelect">進化ターゲット選択中か</param>
    public override void CompleteChoiceCard(List<int> choiceIdList, bool isEvolveTargetSelect, bool isPlayer = true)
    {
        // base.CompleteChoiceCard is never called. The player branch installs a fresh
        // CompleteChoiceData and then overrides the choice list, and the opponent branch does
        // nothing.
        if (isPlayer)
        {
            //次に使われるcompleteChoiceDataInsをリセットする
            CompleteChoiceDataIns = new CompleteChoiceData();            
            // This runs after the reset, so the override sees the new CompleteChoiceDataIns. It
            // goes through this class's OverrideChoicecard, which checks isPlayer again.
            OverrideChoicecard(isPlayer);
        }
    }

    /// <summary>
    /// 選択されたChoiceリストを上書きする
    /// </summary>
    /// <param name="isPlayer"></param>
    public override void OverrideChoicecard(bool isPlayer)
    {
        if (isPlayer)
        {
            base.OverrideChoicecard(isPlayer);
        }
    }
    #endregion

}
