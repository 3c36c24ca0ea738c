using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.Operation;
using Wizard.Battle.View.Vfx;


namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// 観戦用の対戦相手マリガンコントローラー
    /// </summary>
    public class WatchOpponentMulliganCtrl : OpponentMulliganCtrl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="player">バトルプレイヤー</param>
        /// <param name="mulliganInfo">マリガンデータ</param>
        /// <param name="isUseExchangeMark">交換マークを使うか</param>
        public WatchOpponentMulliganCtrl(BattlePlayerBase player, MulliganInfoControl mulliganInfo, bool isUseExchangeMark)
            : base(player, mulliganInfo, isUseExchangeMark)
        {
            // The opponent's cards are not hidden, so spectators see the opening hand face up.
            _isHideCard = false;
        }

        /// <summary>
        /// マリガン開始演出.5枚引く処理
        /// </summary>
        /// <param name="skillProcessor">スキル効果処理クラス</param>
        /// <returns>Vfx.VfxBase</returns>
        public override VfxBase StartMulliganVfx(SkillProcessor skillProcessor)
        {
            // Playback order is: wait for card resources, draw, wait 0.8s, sort into the keep
            // zone, wait 0.5s.
            var param = SequentialVfxPlayer.Create();

            // カードダウンロード待ち
            param.Register(new LoadDrawCardsResourcesVfx(_firstDrawList));
            // 引くカード5枚をとりあえず引く
            param.Register(new EnemyMulliganDrawVfx(_firstDrawList, _isHideCard));
            // The other side's opening hand stays where the draw put it (this screen has a keep
            // zone for the user's side only).
            param.Register(WaitVfx.Create(0.8f));
            param.Register(WaitVfx.Create(0.5f));

            // カードを表向きにする
            for (var i = 0; i < _firstDrawList.Count; i++)
            {
                // This loop runs while the sequence is built, not during playback. The card faces
                // are switched on before any of the draw animation plays.
                CardTemplate template = _firstDrawList[i].BattleCardView.CardTemplate;
                if (template != null && template.CardNormalTemp != null)
                {
                    template.CardNormalTemp.gameObject.SetActive(true);
                }
            }
            return param;
        }

        /// <summary>
        /// マリガン入れ替え処理
        /// </summary>
        /// <param name="newList">入れ替え対象のマリガンカード</param>
        /// <param name="oldList">破棄したマリガンカード</param>
        /// <returns>VFX</returns>
        protected override VfxBase _MulliganSwap(IDictionary<int, BattleCardBase> newList, IList<BattleCardBase> oldList)
        {
            // The first flag is false here and true for the player side. Both sides pass false for
            // the second flag.
            return this._CardSwapAndMoveToStaticPositionVfx(newList, oldList, false, false);
        }
    }
}
