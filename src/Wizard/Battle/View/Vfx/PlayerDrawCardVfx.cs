/*
 * Builds the player's draw animation. Outside recovery it first marks every drawn card as drawing
 * and copies Atk and Life from CardInfo into the card view. Then it registers one step in which
 * all cards flip at once, either into computed hand positions or through OpenDrawSkillVfx. During
 * recovery the constructor returns before any card is touched, so nothing is marked and nothing is
 * registered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 自分の引きカード演出はVfxを継承してここで実装する
    /// </summary>
    public class PlayerDrawCardVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// カードが飛ぶ最大Z座標を決める
        /// </summary>
        private const float MAX_Z_POSITION_MULTIPLIER = 7f;

        // カードめくり～手札へ移動する演出
        public PlayerDrawCardVfx(IEnumerable<BattleCardBase> drawCards, bool isOpenDrawSkill = false)
        {
            // OCFastで使用する孤立リソースをPrepareに内包されているKASirenDarkLight.prefabからロードしない。
            // リソースの可用性を改善する作業で除外した。
            // Manaの生成など、怪しいロード処理をすべてキャンセルする。
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                // Returning here skips SetOnDraw as well, so PlayerEndDrawVfx's reset finds no
                // flag set by this class.
                return;
            }


            //このカードが引いたカードであるとのマークを立てる
            if (drawCards != null)
            {
                // Materializes drawCards once for the marking loop; an array is used as is.
                var cards = drawCards as BattleCardBase[] ?? drawCards.ToArray();
                foreach (var drawCard in cards)
                {
                    drawCard.SetOnDraw(true);
                }
            }

            // A null drawCards becomes an empty sequence, so no label is updated.
            foreach (var card in drawCards ?? Enumerable.Empty<BattleCardBase>())
            {
                card.BattleCardView.UpdateOffence(card.BattleCardView.CardInfo.Atk);
                card.BattleCardView.UpdateLife(card.BattleCardView.CardInfo.Life);

            }

            Register(CardOpenVfx(drawCards, isOpenDrawSkill));
        }
        
        /// <summary>
        /// カードを動かすVFXをまとめて返す
        /// </summary>
        /// <param name="drawCards"></param>
        /// <param name="isOpenDrawSkill"></param>
        private VfxBase CardOpenVfx(IEnumerable<BattleCardBase> drawCards, bool isOpenDrawSkill = false)
        {
            //描くカードがないときは空のVFXで逃げる
            if (drawCards == null)
            {
                // A null drawCards yields NullVfx, which is still registered by the constructor.
                return NullVfx.GetInstance();
            }
            
            //カードを移動して表にする演出(枚数に応じて終了位置が変わる)
            var aspect = (float) Screen.width / Screen.height * 0.9f;
            var vfxList = SequentialVfxPlayer.Create();
            var parallelCardFlips = ParallelVfxPlayer.Create();
            var cards = drawCards.ToList();
            var cardsCount = cards.Count;
            for (var i = 0; i < cardsCount; i++)
            {
                //頭領スキル発動を挟むなら、カードブリーフ読み込みの後に挟む
                if (isOpenDrawSkill)
                {
                    // With isOpenDrawSkill the draw-skill VFX replaces Draw, and no target
                    // position is computed.
                    parallelCardFlips.Register(new OpenDrawSkillVfx(cards[i].BattleCardView,cards[i].IsLegend));
                }
                else
                {
                    // Cards share a width of aspect, centred on 0 and scaled by 0.5 + count*0.1;
                    // with two cards x is -0.175*aspect and +0.175*aspect, y is -0.21 and z is
                    // 0.3-1.3 = -1.0. Z stops growing at seven cards (-0.25). A single card goes
                    // to (0.25*aspect, -0.23*aspect, -0.7).
                    var target = cardsCount > 1
                        ? new Vector3((aspect / cardsCount * i + aspect / cardsCount * 0.5f - aspect * 0.5f) * (0.5f + (cardsCount * 0.1f)), cardsCount * 0.02f - 0.25f, 
                            Mathf.Min(cardsCount, MAX_Z_POSITION_MULTIPLIER) * 0.15f - 1.3f)
                        : new Vector3(0.25f * aspect, -0.23f * aspect, -0.7f);
                    //カード表示演出
                    parallelCardFlips.Register(cards[i].Draw(target));
                }
            }
            // All flips run as one parallel step inside the sequential wrapper.
            vfxList.Register(parallelCardFlips);
            //変数を返して演出を終了する
            return vfxList;
        }
    }
}
