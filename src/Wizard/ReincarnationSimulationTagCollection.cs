/*
 * Estimates the board value of a reincarnation effect without changing any card.
 * CalcReincarnationValueAfterSimulation scores each remaining ally follower and each remaining
 * opponent follower through CalcReincarnationValueToVirtualCard, negating the opponent scores. It
 * keeps the single best score rather than a sum. The per-card score sets the card's current field
 * value against a re-evaluated value built from its primary value, battle bonus rate, field bonus
 * and break and leave values.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ReincarnationSimulationTagCollection : TagCollection
    {
        /******************************
         * 明示的にコンストラクタを定義
         ******************************/
        //基本コンストラクタ
        public ReincarnationSimulationTagCollection ()
        {
        }

        //クローン用コンストラクタ
        private ReincarnationSimulationTagCollection (ReincarnationSimulationTagCollection param)
            : base (param)
        {
        }

        /******************************
         * Overrides
         ******************************/
        public override TagCollection Clone ()
        {
            return new ReincarnationSimulationTagCollection (this);
        }

        /******************************
         * Behavior
         ******************************/
        //転生効果タグ持ち が召喚されたのち（タグ持ち本体含む）相手に転生発動したときの盤面形成値を算出する
        //転生は戦場にいるフォロワー全員と相手のフォロワーにも実行される
        public float CalcReincarnationValueAfterSimulation (EnemyAI ai, List<int> playPtn, List<AIVirtualCard> selfRemainings, List<AIVirtualCard> opponentRemainings)
        {
            float totalValue = 0f;
            int numOfTagCard = playPtn.Count;

            //単体の転生効果持ちのタグ
            if (TagList.Count > 0) {

                //戦場自分フォロワー全員
                int numOfRemainings = selfRemainings.Count;
                for (int i = 0; i < numOfRemainings; ++i) {
                    AIVirtualCard target = selfRemainings [i];
                    float value = CalcReincarnationValueToVirtualCard(ai, target, playPtn);

                    // Because the best score starts at 0, the result is never negative. Ally
                    // scores 3 and -1 plus an opponent score of 2 (negated to -2) give 3, and
                    // all-negative scores give 0.
                    if (value > totalValue) {
                        totalValue = value;
                    }
                }

                //戦場相手フォロワー全員
                numOfRemainings = opponentRemainings.Count;
                for (int i = 0; i < numOfRemainings; ++i) {
                    AIVirtualCard target = opponentRemainings [i];
                    // The score is negated because a loss of value on the opponent's side counts
                    // as a gain for this side.
                    float value = -CalcReincarnationValueToVirtualCard(ai, target, playPtn);

                    if (value > totalValue)
                    {
                        totalValue = value;
                    }
                }
            }

            return totalValue;
        }


        //転生効果持ちが召喚されたのち（タグ持ち本体含む）、指定のカードに転生が実行されたときの盤面値をシミュレートする
        public float CalcReincarnationValueToVirtualCard(EnemyAI ai, AIVirtualCard target, List<int> playPtn)
        {
            //バトル主力値にはバトルボーナス倍率を掛ける。その他単純値足し方。
            float valueByBattle = -target.EvaluateValueOnField (playPtn, true, true, true, true) + target.EvaluateBreakValue (playPtn, true) + target.EvaluateLeaveValue (playPtn, true, null);
            // Break and leave values count twice: once at full weight in valueByBattle, and once
            // here scaled by EnemyAI.BREAKBONUS_RATE_IN_HAND. Take a field value of 10, break 2,
            // leave 1, primary 6, bonus rate 1.5 and field bonus 1. Then valueByBattle is -7 and
            // fieldValue is 10 + 3 × that rate.
            float fieldValue = AIReincarnationUtility.EvaluateFollowerPrimaryValue (target, playPtn, true) * target.EvaluateAllBattleBonusRate(playPtn, true, true) + target.GetFieldBonus (playPtn) + (target.EvaluateBreakValue (playPtn, true) + target.EvaluateLeaveValue (playPtn, true, null)) * EnemyAI.BREAKBONUS_RATE_IN_HAND;

            // The sum is the re-evaluated value minus the card's current field value, so it is
            // positive when the card comes out worth more.
            return valueByBattle + fieldValue;
        }
    }
}
