using System.Reflection;
using UnityEngine;
using Wizard.Battle.Phase;
using Wizard.Battle.UI;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>The battle's class information panels.</summary>
    public sealed class ClassInfomationTests
    {
        /// <summary>
        /// A battle in the battle view makes the player's panel of its leader's class, whose hand
        /// count follows the hand and warns as it nears its limit: white to six cards, yellow from
        /// seven, red at nine.
        /// </summary>
        [Fact]
        public void TheHandCountWarnsAsTheHandNearsItsLimit()
        {
            new BattleTestHelper().Prepare().Leaders();
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase, 60f));
            var player = BattleManagerBase.GetIns().BattlePlayer;
            var ui = Assert.IsType<ElfInfomationUI>(player.ClassInformationUIController);
            var count = (UILabel)typeof(ClassInfomationUIBase).GetField("_handCountLabel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ui);

            player.DrawCards(6 - player.HandCardList.Count);
            Assert.Equal("6", count.text);
            Assert.Equal(Color.white, count.color);
            player.DrawCards(1);
            Assert.Equal("7", count.text);
            Assert.Equal(new Color(0.99609375f, 0.80078125f, 0.26953125f, 1f), count.color);
            player.DrawCards(2);
            Assert.Equal("9", count.text);
            Assert.Equal(new Color(0.83203125f, 0.078125f, 0.078125f, 1f), count.color);
        }
    }
}
