/*
 * Runs the mulligan for a watched battle: it installs watch-mode controllers for both sides, and
 * its change-card methods read which cards each side discarded, record them on the player, and
 * build a sequence that moves each discarded card to its abandon slot with a sound, waits a
 * second, and plays the swap. The index-list setters and Move methods forward to the matching
 * controller, so InitMulligan must run before any of them. Completing the mulligan resets touch
 * detail and chains straight into the battle start, and the timeout hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Operation;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    public class WatchMulliganMgr : MulliganMgrBase
    {
        /// <summary>ネットワークバトル送信コンポーネント</summary>
        protected readonly NetworkBattleSender _networkBattleSender;

        /// <summary>コンストラクタ</summary>
        public WatchMulliganMgr()
        {
        }

        public override VfxBase InitMulligan(MulliganInfoControl mulliganInfo, IPlayerView view)
        {
            // マリガンコントロール生成
            PlayerMlgCtrl = new WatchPlayerMulliganCtrl(BattleManagerBase.GetIns().BattlePlayer, mulliganInfo, view);
            // The opponent controller is created with the exchange mark turned on.
            _opponentMulliganControl = new WatchOpponentMulliganCtrl(BattleManagerBase.GetIns().BattleEnemy, mulliganInfo, true);
            return NullVfx.GetInstance();
        }

        public override VfxBase Submit(BattleManagerBase btlMgrIns)
        {
            var param = SequentialVfxPlayer.Create();
            // Wraps the base result in a sequence without adding any step.
            param.Register(base.Submit(btlMgrIns));
            return param;
        }

        public override VfxBase CompleteMulligan(BattleManagerBase battleMgr)
        {
            var mulliganEndVfx = base.CompleteMulligan(battleMgr);
            // Touch detail is reset right after the base completion effect is built and before the
            // battle-start effect is built.
            battleMgr.TouchControl.ResetDetail();
            var param = SequentialVfxPlayer.Create();
            param.Register(mulliganEndVfx);
            param.Register(battleMgr.StartBattle());
            return param;
        }

        public override VfxBase PlayerChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            //チェンジ前の自分の手札をリストにする（スワップする方なので）
            List<BattleCardBase> changeCardList = null;
            List<int> abandonPosIndex = null;
            // Both lists come back filled through ref; they are read by the same index below, so
            // they must have equal length.
            PlayerMlgCtrl.GetAbandonCardList(btlMgrIns, ref changeCardList, ref abandonPosIndex);
            // The player side is recorded with an empty after-swap index list, while the opponent
            // side passes its controller's list.
            btlMgrIns.BattlePlayer.CallRecordingMulligan(changeCardList, new int[0]);

            // マリガンの演出を再生！
            var param = SequentialVfxPlayer.Create();

            for (var c = 0; c < changeCardList.Count; c++)
            {
                param.Register(MovePlayerCardToAbandon(changeCardList[c], abandonPosIndex[c]));
                param.Register(InstantVfx.Create(
                    () => GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_1)));
            }

            // 下が置ける様になるまで待つ
            param.Register(WaitVfx.Create(1f));

            // カードチェンジの演出
            param.Register(PlayerMlgCtrl.SubmitMulliganVfx(changeCardList));
            return param;
        }

        public override VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            //チェンジ前の自分の手札をリストにする（スワップする方なので）
            List<BattleCardBase> changeCardList = null;
            List<int> abandonPosIndex = null;
            _opponentMulliganControl.GetAbandonCardList(btlMgrIns, ref changeCardList, ref abandonPosIndex);

            // The opponent's replacement cards are drawn after the discard list is read and before
            // the recording call below.
            _opponentMulliganControl.DrawFirstMulliganCard();

            btlMgrIns.BattleEnemy.CallRecordingMulligan(changeCardList, _opponentMulliganControl.GetMulliganAfterCardIndexList());

            // マリガンの演出を再生！
            var param = SequentialVfxPlayer.Create();

            for (var c = 0; c < changeCardList.Count; c++)
            {
                param.Register(MoveOpponentCardToAbandon(changeCardList[c], abandonPosIndex[c]));
                param.Register(InstantVfx.Create(
                    () => GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_MOVE_SINGLE_1)));
            }

            // 下が置ける様になるまで待つ
            param.Register(WaitVfx.Create(1f));

            // リプレイと管理者以外の観戦では相手の手札の表示を隠す
            if (GameMgr.GetIns().IsReplayBattle || GameMgr.GetIns().IsWatchBattle && !(GameMgr.GetIns().IsAdmin))
            {
                // The test reads as IsReplayBattle || (IsWatchBattle && !IsAdmin): a replay hides
                // the hand even for an admin, while an admin watching live still sees it.
                param.Register(InstantVfx.Create(() => { SetDrawEnemyHandMesh(false); }));
            }

            // カードチェンジの演出
            param.Register(_opponentMulliganControl.SubmitMulliganVfx(changeCardList));
            return param;
        }

        public void SetPlayerHandCardIndexList(List<int> list)
        {
            PlayerMlgCtrl.SetMulliganAfterCardIndexList(list);
        }

        public void SetOpponentHandCardIndexList(List<int> list)
        {
            _opponentMulliganControl.SetMulliganAfterCardIndexList(list);
        }

        public VfxBase MovePlayerCardToKeep(BattleCardBase card, int index)
        {
            // The bool chooses the abandon position (true) or the keep position (false); the four
            // Move methods differ only in side and this flag.
            return PlayerMlgCtrl.MoveCardToStaticPosition(card, index, false);
        }

        public VfxBase MovePlayerCardToAbandon(BattleCardBase card, int index)
        {
            return PlayerMlgCtrl.MoveCardToStaticPosition(card, index, true);
        }

        public VfxBase MoveOpponentCardToKeep(BattleCardBase card, int index)
        {
            return _opponentMulliganControl.MoveCardToStaticPosition(card, index, false);
        }

        public VfxBase MoveOpponentCardToAbandon(BattleCardBase card, int index)
        {
            return _opponentMulliganControl.MoveCardToStaticPosition(card, index, true);
        }

        /// <summary>
        /// Both timeout hooks are empty, so no timeout starts or stops during a watched mulligan.
        /// </summary>
        protected override void StartTimeout()
        {
            // 特に何もしない
        }

        protected override void StopTimeout()
        {
            // 特に何もしない
        }

        private void SetDrawEnemyHandMesh(bool isEnable)
        {
            // Clears each opponent hand card's on-draw flag and toggles its labels: attack and
            // life only for unit cards, name and cost for every card.
            var list = BattleManagerBase.GetIns().BattleEnemy.HandCardList;
            for (var i = 0; i < list.Count; i++)
            {
                var card = list[i];
                card.SetOnDraw(false);
                var template = card.BattleCardView.GameObject.GetComponent<CardTemplate>();
                if (card.BattleCardView.CardInfo.IsUnit)
                {
                    template.NormalAtkLabelTemp.enabled = isEnable;
                    template.NormalLifeLabelTemp.enabled = isEnable;
                }
                template.NormalNameLabelTemp.enabled = isEnable;
                card.BattleCardView.SetCostLabelEnable(isEnable);
            }
        }
    }
}
