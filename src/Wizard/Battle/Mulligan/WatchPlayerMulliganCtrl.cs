/*
 * Plays the player side's opening mulligan in a watched battle: the first draw, its draw effect,
 * sorting into the keep zone, then marking the cards as placed. Swaps reuse the shared
 * swap-and-move routine with this side's flags.
 */
using System.Collections.Generic;
using Wizard.Battle.Operation;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;


namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// 観戦用のプレイヤーマリガンコントローラー
    /// </summary>
    public class WatchPlayerMulliganCtrl : PlayerMulliganCtrl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="player">バトルプレイヤー</param>
        /// <param name="mulliganInfo">マリガンデータ</param>
        /// <param name="view">プレイヤービュー</param>
        public WatchPlayerMulliganCtrl(BattlePlayerBase player, MulliganInfoControl mulliganInfo, IPlayerView view)
            : base(player, mulliganInfo, view)
        {
        }

        /// <summary>
        /// マリガン開始演出
        /// </summary>
        /// <param name="skillProcessor">スキル効果処理クラス</param>
        /// <returns>Vfx.VfxBase</returns>
        public override VfxBase StartMulliganVfx(SkillProcessor skillProcessor)
        {
            var param = SequentialVfxPlayer.Create();
            // DrawFirstMulliganCard runs while the sequence is being built, before anything plays;
            // only its returned effect waits in the queue.
            var drawVfx = DrawFirstMulliganCard();
            param.Register(drawVfx);
            param.Register(new PlayerMulliganDrawVfx(_firstDrawList, GetMulliganInfo()));
            // Being sequential, the sort into the keep zone starts only after the draw effect has
            // finished.
            param.Register(MulliganView.SortFirstDrawsToKeepZone(_firstDrawList));
            param.Register(InstantVfx.Create(() =>
            {
                for (var i = 0; i < _firstDrawList.Count; i++)
                {
                    // The on-draw flag is cleared only once sorting has played, and _isSetOnCard
                    // is set after every card is cleared.
                    _firstDrawList[i].SetOnDraw(false);
                }
                _isSetOnCard = true;
            }));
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
            return this._CardSwapAndMoveToStaticPositionVfx(newList, oldList, true, false);
        }
    }
}
