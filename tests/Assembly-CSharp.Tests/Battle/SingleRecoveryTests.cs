using System.IO;
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Recovery;
using Wizard.BattleMgr;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>A battle against the computer cut off by the program's end, made again from its record.</summary>
    public sealed class SingleRecoveryTests
    {
        /// <summary>
        /// A practice battle is recorded as it is played (recovery_single.json); cut off at the
        /// player's third turn, the battle the title's recovery makes from the record (as
        /// NextSceneSwitcher makes it) stands where it stood: the player's third turn, the same
        /// hand and fields, and the player plays on.
        /// </summary>
        [Fact]
        public void ABattleCutOffIsMadeAgainFromItsRecordAtTheTurnItReached()
        {
            var t = new BattleTestHelper().Card(70, "fighter", 1, 2, 2, 2);
            var deck = Enumerable.Repeat(70, 30).ToList();
            t.Prepare(deck, deck).Leaders();
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            RecoveryRecordManagerBase.DeleteRecoveryFile();
            try
            {
                var cut = Open<MulliganPhase>(BattleManagerBase.GetIns());
                cut.MulliganSubmit();
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() =>
                {
                    if (cut.VfxMgr.IsEnd && cut.BattlePlayer.IsSelfTurn && cut.BattlePlayer.Turn < 3)
                    {
                        foreach (var card in cut.BattlePlayer.HandCardList.Where(c => c.Cost <= cut.BattlePlayer.Pp).ToList())
                        {
                            cut.VfxMgr.RegisterSequentialVfx(cut.OperateMgr.InitSetCard(card, true, false));
                        }
                        cut.VfxMgr.RegisterSequentialVfx(cut.OperateMgr.TurnEndOperation(true));
                    }
                    return cut.VfxMgr.IsEnd && cut.BattlePlayer.IsSelfTurn && cut.BattlePlayer.Turn == 3;
                }, 60f));
                Assert.True(RecoveryRecordManagerBase.IsExistsSingleRecoveryFile());
                var hand = cut.BattlePlayer.HandCardList.Select(c => c.Index).ToList();
                var field = cut.BattlePlayer.InPlayCards.Select(c => c.Index).ToList();
                var enemyField = cut.BattleEnemy.InPlayCards.Select(c => c.Index).ToList();
                Assert.NotEmpty(field);

                // the program ends; the title's recovery makes the battle of the record
                GameMgr.GetIns().DestroyBattleManagements();
                Assert.Equal(DataMgr.BattleType.Practice, RecoveryRecordManagerBase.GetRecoveryBattleType());
                var creator = new RecoverySingleBattleMgrContentsCreator();
                creator.RecoveryManager.Setup(null);
                var resumed = new SingleBattleMgr(creator);
                GameMgr.GetIns().SetBattleMgr(resumed);
                Assert.Same(resumed, Open<ResumedMainPhase>(null));

                Assert.Equal(3, resumed.BattlePlayer.Turn);
                Assert.True(resumed.BattlePlayer.IsSelfTurn);
                Assert.Equal(hand, resumed.BattlePlayer.HandCardList.Select(c => c.Index).ToList());
                Assert.Equal(field, resumed.BattlePlayer.InPlayCards.Select(c => c.Index).ToList());
                Assert.Equal(enemyField, resumed.BattleEnemy.InPlayCards.Select(c => c.Index).ToList());
                resumed.VfxMgr.RegisterSequentialVfx(resumed.OperateMgr.TurnEndOperation(true));
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => resumed.BattlePlayer.IsSelfTurn && resumed.BattlePlayer.Turn == 4, 60f));
            }
            finally
            {
                RecoveryRecordManagerBase.DeleteRecoveryFile();
            }
        }

        /// <summary>
        /// While a battle is made again from its record, a card put on the opponent's field is
        /// placed on it at once, as on the player's, not moved there over the given time.
        /// </summary>
        [Fact]
        public void TheOpponentsFieldIsLaidOutAtOnceDuringRecovery()
        {
            var t = new BattleTestHelper();
            t.Start();
            var view = t.InPlay(BattleTestHelper.FILLER_ID, false).BattleCardView;
            var field = new EnemyInplayView(new UnityEngine.GameObject("EFieldCard"));
            view.GameObject.transform.localPosition = new UnityEngine.Vector3(5f, 5f, 0f);
            t.Mgr.IsRecovery = true;
            try
            {
                field.AddCardToView(view, 0.3f);
                Assert.Equal(InPlayCardControl.GetPosition(0, 1), view.GameObject.transform.localPosition);
            }
            finally
            {
                t.Mgr.IsRecovery = false;
            }
        }

        /// <summary>The battle view opened; the battle it opens (not the one before) once it reaches the phase and its effects have played.</summary>
        private static BattleManagerBase Open<T>(BattleManagerBase before) where T : IPhase
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            Assert.True(UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns().GetCurrentPhase() is T && BattleManagerBase.GetIns().VfxMgr.IsEnd, 60f));
            return BattleManagerBase.GetIns();
        }
    }
}
