/*
 * Checks single rules of the computer player in small built battles: policy expressions worked out
 * against the AI's virtual field, the field advantage score as the board changes, and AI data from
 * a master steering the AI's choices. Each test resets the frame loop, builds cards and a board
 * with BattleTestHelper and takes the battle's own enemy AI. Where it needs AI data, it installs
 * them through UseAIData before letting the AI play a turn.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Tests.Battle;
using Xunit;

namespace Wizard.Tests.AI
{
    /// <summary>The rules the computer player's choices rest on, one each.</summary>
    public sealed class AIRuleTests
    {
        private const int UNIT = 1;
        private const int SPELL = 4;

        /// <summary>
        /// The AI data of a master (deck files and style files by name) registered as the game does,
        /// and the AI set up to play with the deck and style named.
        /// </summary>
        private static void UseAIData(EnemyAI ai, Master master, string deckName, string styleName)
        {
            // A fresh library is filled from the master and put in the data manager before
            // SetUpBattleState receives the deck and style names; the emote argument stays null.
            var library = new AIDataLibrary();
            library.RegisterAll(master);
            GameMgr.GetIns().GetDataMgr().m_AIDataLibrary = library;
            ai.SetUpBattleState(0, AI_LOGIC_LV.STRONG, deckName, styleName, null);
        }

        [Fact]
        public void PolicyExpressionsWorkOutOnTheField()
        {
            UnityEngine.PlayerLoop.Reset();
            // InPlay with false places a card on the enemy's (the AI's) side: a and b go there,
            // and one b goes on the player's side.
            var t = new BattleTestHelper().Card(10, "a", UNIT, 1, 2, 2).Card(11, "b", UNIT, 3, 3, 3);
            t.Start();
            var ai = EnemyAITests.SetUpAI(t);
            t.InPlay(10, false);
            t.InPlay(11, false);
            t.InPlay(11);
            // Refreshed after the cards are placed, so the expressions below read this board.
            ai.UpdateAICurrentVirtualField();
            var field = ai.CurrentVirtualField;
            var none = EnemyAI.EmptyPlayPtn;

            // (1+2)*3 is 9 and MAX(4,2)%3 is 4%3 = 1, so 9-1 = 8: the modulo binds to the MAX call
            // before the subtraction.
            Assert.Equal(8f, new AIPolishConvertedExpression("(1+2)*3-MAX(4,2)%3").EvalArg(null, none, field));
            // A minus right after an operator is read as a sign, so this is 2*(-3) = -6.
            Assert.Equal(-6f, new AIPolishConvertedExpression("2*-3").EvalArg(null, none, field));
            // Comparisons give 1 or 0: 2+2>=4 is 1, 1<0 is 0, and 1 && 0 is 0.
            Assert.Equal(0f, new AIPolishConvertedExpression("2+2>=4 && 1<0").EvalArg(null, none, field));

            // read from the AI's side: its followers' attack, the followers in play on the other side
            var policy = new AIPolicyData(AIPolicyType.UnitBonus, "ENEMY_UNIT_MAX>=3, FIELD_SPACE==3", "MEMBER_ATK_SUM*2+INPLAY_COUNT(OPPONENT)");
            Assert.True(policy.CheckCondition(field.AllyClass, none, field));
            // From the AI's side MEMBER_ATK_SUM is a's 2 plus b's 3, and the player has one
            // follower in play: 5*2+1 = 11.
            Assert.Equal(11f, policy.EvalArg(field.AllyClass, none, field));
            // The comma joins conditions that must all hold; the other side's highest reads
            // exactly 3, so >=3 passes and >3 fails the whole condition.
            Assert.False(new AIPolicyData(AIPolicyType.UnitBonus, "ENEMY_UNIT_MAX>=3, ENEMY_UNIT_MAX>3", "").CheckCondition(field.AllyClass, none, field));
        }

        [Fact]
        public void TheFieldEvaluationPrefersTheBetterBoard()
        {
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper().Card(20, "knight", UNIT, 3, 3, 3);
            t.Start();
            var ai = EnemyAITests.SetUpAI(t);
            // Scores from the AI's view, taken after each change: an AI follower on the board,
            // then 5 damage to the player's leader, then the same follower on the player's side.
            float even = ai.CalcFieldAdvantage();
            t.InPlay(20, false);
            float ahead = ai.CalcFieldAdvantage();
            t.Run(t.Player.Class.Damage(5, false));
            float pressing = ai.CalcFieldAdvantage();
            t.InPlay(20);
            float answered = ai.CalcFieldAdvantage();

            Assert.True(ahead > even);
            Assert.True(pressing > ahead);
            Assert.True(answered < pressing);
        }

        [Fact]
        public void ATargetTagNarrowsWhatTheComputerAimsAt()
        {
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper()
                .Card(30, "snipe", SPELL, 1, 0, 0, "destroy", "timing=when_play", "character=op&target=inplay&card_type=unit&select=user", "")
                .Card(31, "small", UNIT, 1, 1, 1).Card(32, "big", UNIT, 5, 5, 5);
            t.Start();
            var ai = EnemyAITests.SetUpAI(t);
            // the deck's AI data: the spell aims at the other side's cards of 1 life or less
            var master = new Master { AIDeckDic = new Dictionary<string, List<AICardDataAsset>>() };
            // The row gives the card id, the name, two numbers and the target tag, and it is
            // stored under the deck name passed to UseAIData below.
            master.AIDeckDic["ai/deck"] = new List<AICardDataAsset> { new AICardDataAsset(new[] { "30", "snipe", "1", "0", "Target;;OPPONENT,LIFE_SUP:1" }) };
            UseAIData(ai, master, "ai/deck", null);
            var small = t.InPlay(31);
            var big = t.InPlay(32);
            t.StartTurn(false, 1);
            // The enemy's whole hand goes back to the deck, so the snipe is its only card to play.
            t.Run(t.Enemy.MoveToDeck(t.Enemy.HandCardList.ToList()));
            t.InHand(30, false);

            // Without the tag the same spell takes the big one (see EnemyAITests), so big kept and
            // small destroyed shows the tag at work.
            EnemyAITests.PlayTurn(t, ai);

            Assert.DoesNotContain(small, t.Player.InPlayCards);
            Assert.Contains(big, t.Player.InPlayCards);
        }

        [Fact]
        public void AStylePolicyTurnsTheLethalSearchOff()
        {
            // the board on which the computer finds its kill (EnemyAITests), with a style that says not to look
            UnityEngine.PlayerLoop.Reset();
            var t = new BattleTestHelper().Card(40, "imp", UNIT, 2, 2, 2).Card(41, "ogre", UNIT, 3, 3, 3).Card(42, "wall", UNIT, 2, 0, 4, "guard");
            t.Start();
            var ai = EnemyAITests.SetUpAI(t);
            var master = new Master { AIStyleDic = new Dictionary<string, List<AIPolicyDataAsset>>() };
            // A policy row with only its type name filled; the deck name passed is null, so only
            // the style comes from this master.
            master.AIStyleDic["ai/style"] = new List<AIPolicyDataAsset> { new AIPolicyDataAsset(new[] { "DisableLethalCheck", "", "" }) };
            UseAIData(ai, master, null, "ai/style");
            t.InPlay(40, false);
            t.InPlay(40, false);
            t.InPlay(41, false);
            t.InPlay(42);
            t.Run(t.Player.Class.Damage(17, false));
            t.StartTurn(false, 0);

            EnemyAITests.PlayTurn(t, ai);

            // The board allows the kill, yet the battle goes on and the turn reaches the player.
            Assert.False(t.Mgr.IsBattleEnd);
            Assert.True(t.Player.IsSelfTurn);
        }
    }
}
