/*
 * Reproduces card plays and selection animations for a spectator, either an admin watch or a
 * non-admin replay. It builds SequentialVfxPlayer chains and hands them to the battle manager's
 * VfxMgr. Play and target motions fall back to the PlayHandCardReflection behaviour for ordinary
 * watchers and opponent moves, and use a custom place-then-play sequence otherwise. Selection
 * starts resolve the acting card from its index on the chosen side, hide its hand info, place it
 * and add the start animation, showing accelerate or crystallize transforms along the way. Echo
 * sending is disabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// バトル観戦時のプレイカードアクションクラス（Admin / リプレイ非Admin）
/// </summary>
public class WatchPlayCardAction : PlayHandCardReflection
{
    public WatchPlayCardAction(BattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleData networkBattleData) : base(battleMgr, operateMgr, networkBattleData)
    {
    }


    #region カード選択動作バトルアニメーション

    #region プレイ系
    /// <summary>
    /// プレイカードを再現する
    /// </summary>
    /// <param name="playedCard">使用したカード</param>
    /// <param name="isPlayer">自分のプレイ判定</param>
    /// <param name="choiceId">選択カードのserverIdリスト</param>
    /// <param name="isChoice">選択カードのプレイか</param>
    protected override void PlayMove(BattleCardBase playedCard, bool isPlayer = false, List<int> choiceId = null, bool isChoice = false)
    {
        // A fast-competition watch with watch type NONE and a non-admin viewer uses the inherited
        // play motion unchanged.
        if (OCFastCompetitionManager.GetInstance().IsWatchBattle && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.RoomWatchType.NONE && !GameMgr.GetIns().IsAdmin)
        {
            base.PlayMove(playedCard, isPlayer, choiceId, isChoice);
            return;
        }

        //所持者はスキップ
        if (isChoice && choiceId != null)
        {
            // A choice play that carries choice ids is skipped entirely for the player's own card
            // or for an admin; nothing is registered in that case.
            if (isPlayer || GameMgr.GetIns().IsAdmin)
            {
                return;
            }
        }

        //Adminじゃない場合、Watchのプレイヤーの場合は通常のプレイ動作
        if (!GameMgr.GetIns().IsAdminWatch && !isPlayer)
        {
            // A non-admin-watch viewer seeing an opponent card gets the inherited play motion.
            base.PlayMove(playedCard, isPlayer, choiceId, isChoice);
            return;
        }


        // The remaining cases build one sequence, registered in this order: an optional hand hide,
        // card placement, then the play itself with null targets.
        var sequentialVfx = SequentialVfxPlayer.Create();
        if(_networkBattleData.GetReceiveData().mutationAfterCardId != 0)
        {
            //ターゲット動作で、進化した場合進化前のカードだったら非表示
            sequentialVfx.Register(InstantVfx.Create(() => {
                playedCard.BattleCardView.HideHandCardInfo();
                playedCard.BattleCardView.HideCanPlayEffect();
            }));
        }

        //cardViewをセットする
        sequentialVfx.Register(_operateMgr.InitSetCard(playedCard, isPlayer, true));

        //プレイ動作
        sequentialVfx.Register(_operateMgr.PlayCard(playedCard,
            isPlayer,
            null,
            false,
            null));

        // Nothing is shown until the finished sequence is handed to VfxMgr here.
        _battleMgr.VfxMgr.RegisterSequentialVfx(sequentialVfx);
    }

    /// <summary>
    /// カードのターゲット動作を再現する
    /// </summary>
    /// <param name="receivedCard">ターゲット動作を行うカード（カードコードは取得）</param>
    /// <param name="targetCards">ターゲットになるカード</param>
    /// <param name="isPlayer">自分のプレイ判定</param>
    protected override void PlayActionMove(BattleCardBase receivedCard, List<BattleCardBase> targetCards, bool isPlayer = false, List<int> choiceId = null)
    {
        // An opponent card seen by a non-admin viewer uses the inherited target motion.
        if (!isPlayer && !GameMgr.GetIns().IsAdmin)
        {
            base.PlayActionMove(receivedCard, targetCards, isPlayer, choiceId);
            return;
        }

        // This test is reached only when isPlayer is true or the viewer is admin, and because it
        // also needs !IsAdmin it matches only the player's own card in a NONE-type
        // fast-competition watch. Every other case returns without replaying a target motion.
        if (OCFastCompetitionManager.GetInstance().IsWatchBattle && OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.RoomWatchType.NONE && !GameMgr.GetIns().IsAdmin)
        {
            base.PlayActionMove(receivedCard, targetCards, isPlayer, choiceId);
            return;
        }
    }

    /// <summary>
    /// エコーの送信
    /// バトル観戦時は送信しないので上書き
    /// </summary>
    /// <param name="receivedCard"></param>
    /// <param name="actionType"></param>
    protected override void SendEcho(BattleCardBase receivedCard, NetworkBattleDefine.PlayActionType actionType)
    {
    }

    #region 選択型
    /// <summary>
    /// 対象選択型スキル 通常、連携時の選択アニメーションを再現する
    /// </summary>
    /// <param name="actingCardIndex">使用したカードのインデックス</param>
    /// <param name="isPlayer"></param>
    public override void StartSelect(int actingCardIndex, bool isPlayer = true)
    {
        var sequentialVfx = SequentialVfxPlayer.Create();
        // The acting card is looked up by index on the side that isPlayer chooses.
        var playedCard = NetworkBattleGenericTool.GetIndexToCardBase(_battleMgr, _battleMgr.GetBattlePlayer(isPlayer), actingCardIndex);

        var transformSkill = playedCard.GetAccelerateOrCrystallizeTransformSkill();
        // A non-null transform skill marks an accelerate or crystallize play. It enables the
        // transform effect in InitSetCard and is passed on to the start animation.
        bool isAccelerateOrCrystallize = transformSkill != null;

        sequentialVfx.Register(InstantVfx.Create(() =>
        {
            // ハンドカードの非表示にする。
            playedCard.BattleCardView.HideHandCardInfo();
            // For an opponent card under admin watch, the enemy hand's playability display is
            // refreshed with true.
            if (!isPlayer && GameMgr.GetIns().IsAdminWatch)
            {
                _battleMgr.BattleEnemy.UpdateHandCardsPlayability(true);
            }                
        }));

        //プレイカードセット
        sequentialVfx.Register(_operateMgr.InitSetCard(playedCard, isPlayer, true, isShowTransformEffect: isAccelerateOrCrystallize));

        //プレイカード動作
        sequentialVfx.Register(CreateStartSelectVfx(playedCard, false, false, transformSkill));

        _battleMgr.VfxMgr.RegisterSequentialVfx(sequentialVfx);
    }

    /// <summary>
    /// 選択カード選択開始バトルアニメーションを再現する
    /// </summary>
    /// <param name="actingCardIndex">使用したカードのサーバーIndex</param>
    /// <param name="isPlayer"></param>
    public override void StartChoiceSelect(int actingCardIndex, bool isPlayer = true)
    {
        var sequentialVfx = SequentialVfxPlayer.Create();
        var playedCard = NetworkBattleGenericTool.GetIndexToCardBase(_battleMgr, _battleMgr.GetBattlePlayer(isPlayer), actingCardIndex);

        // アスタリスク発動のカードをチェック
        var transformSkill = playedCard.GetAccelerateOrCrystallizeTransformSkill();
        BattleCardBase transformCard = null;
        if (transformSkill != null)
        {
            // A foil owner maps to the next id: TransformId 100 gives 101 when the owner is foil
            // and 100 otherwise.
            int transformCardId = transformSkill.TransformId + (transformSkill.SkillPrm.ownerCard.BaseParameter.IsFoil ? 1 : 0);
            transformCard = _battleMgr.CreateTransformCardRegisterVfx(playedCard, transformCardId, isPlayer);
        }

        // Choice skills are read from the transformed card when one was created. FirstOrDefault
        // gives null if the card has no select skills.
        var skill = GetSelectSkills(transformCard == null ? playedCard : transformCard).FirstOrDefault();
        sequentialVfx.Register(CreateStartChoiceSelectVfx(playedCard, skill, false, transformCard));

        _battleMgr.VfxMgr.RegisterSequentialVfx(sequentialVfx);
    }

    public override void StartSelectFusion(int actingCardIndex, bool isPlayer = true)
    {
        // Fusion places the card with the watch manager's position reset instead of InitSetCard.
        // This needs _battleMgr to be a NetworkWatchBattleMgr, because the `as` cast gives null
        // for any other type.
        var sequentialVfx = SequentialVfxPlayer.Create();
        var playedCard = NetworkBattleGenericTool.GetIndexToCardBase(_battleMgr, _battleMgr.GetBattlePlayer(isPlayer), actingCardIndex);

        sequentialVfx.Register(InstantVfx.Create(() =>
        {
            // ハンドカードの非表示にする。
            playedCard.BattleCardView.HideHandCardInfo();
            // This refreshes the enemy hand's playability display in the same way as StartSelect.
            if (!isPlayer && GameMgr.GetIns().IsAdminWatch)
            {
                _battleMgr.BattleEnemy.UpdateHandCardsPlayability(true);
            }
        }));

        //プレイカードセット
        sequentialVfx.Register((_battleMgr as NetworkWatchBattleMgr).CreateVfxResetPositionByCardBase(playedCard));

        //プレイカード動作
        sequentialVfx.Register(CreateStartFusionSelectVfx(playedCard));

        _battleMgr.VfxMgr.RegisterSequentialVfx(sequentialVfx);
    }

    /// <summary>
    /// カードの選択確定時処理
    /// </summary>
    protected override VfxBase CreateAfterSelectVfx(BattleCardBase actingCard, List<int> selectedChoiceCardIds, bool isPlayer)
    {
        // selectedChoiceCardIds is not used here. The targets given to PlayCard come from the
        // inherited _selectedCards list, and the remaining arguments are false and null.
        return _operateMgr.PlayCard(actingCard,
            isPlayer,
            _selectedCards,
            false,
            null);        
    }
    #endregion

    #endregion

    #endregion
}
