using System;
using System.Linq;
using Wizard;
using Wizard.Battle.Phase;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A network battle played a turn each, the two screens kept alike by the node server.</summary>
    public sealed class TurnTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public TurnTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            _session.Dispose();
        }

        /// <summary>
        /// A free match made by the game's matching starts in the battle view (both sides loaded,
        /// the start relayed by the node server), both keep their hands, and each side plays a
        /// card and ends its turn, the other screen following.
        /// </summary>
        [Fact]
        public void AFreeMatchStartsInTheBattleViewAndEachSidePlaysATurn()
        {
            _screens.MatchInTheBattleView();
            Assert.Equal(RealTimeNetworkAgent.MatchingStatus.Prepared, _screens.Player.Agent.CurrentMatchingStatus);
            Assert.True(_screens.Player.Mgr.BattleStartControl.IsReady);
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;

            _screens.Opening();
            Assert.Equal(player.BattlePlayer.HandCardList.Select(c => c.Index), opponent.BattleEnemy.HandCardList.Select(c => c.Index));

            BattleCardBase played = player.BattlePlayer.HandCardList.First();
            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.InitSetCard(played, true, false));
            // the opponent's screen plays it and answers; the player may act again
            Assert.True(_screens.RunUntil(() => opponent.BattleEnemy.InPlayCards.Count == 1 && !player.IsEchoWait()));
            Assert.Equal(played.Index, opponent.BattleEnemy.InPlayCards[0].Index);
            Assert.Equal(played.CardId, opponent.BattleEnemy.InPlayCards[0].CardId);

            player.VfxMgr.RegisterSequentialVfx(player.OperateMgr.TurnEndOperation(true));
            Assert.True(_screens.RunUntil(() => opponent.BattlePlayer.IsSelfTurn && player.BattleEnemy.IsSelfTurn));
            Assert.False(player.BattlePlayer.IsSelfTurn);

            BattleCardBase answer = _screens.OpponentPlaysACard();
            Assert.True(_screens.RunUntil(() => player.BattleEnemy.InPlayCards.Count == 1 && !opponent.IsEchoWait()));
            Assert.Equal(answer.Index, player.BattleEnemy.InPlayCards[0].Index);

            _screens.OpponentEndsItsTurn();
            Assert.True(_screens.RunUntil(() => player.BattlePlayer.IsSelfTurn && opponent.BattleEnemy.IsSelfTurn));
            Assert.Equal(2, player.BattlePlayer.Turn);
            Assert.Equal(player.BattlePlayer.Turn, opponent.BattleEnemy.Turn);
            Assert.Equal(new[] { "Echo", "Echo", "TurnStart", "PlayActions", "TurnEndActions", "TurnEnd" }, _screens.Player.Played.Skip(3));
        }

        /// <summary>
        /// An operation of the opponent that comes in the player's turn (out of the turns' order)
        /// is not played on the player's screen, nor answered.
        /// </summary>
        [Fact]
        public void AnOperationOutOfItsTurnIsNotPlayed()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            int handBefore = player.BattleEnemy.HandCardList.Count;

            // the opponent's screen sends a play of its own in the player's turn
            _screens.AsOpponent(() =>
            {
                opponent.RegisterActionManager.Add(new RegisterPlayCard(RegisterTool.OrderListParameter.playCard, opponent.BattlePlayer.HandCardList.First(), null));
                opponent.NetworkSender.SendPlayActions();
            });
            Assert.True(_screens.RunUntil(() => _screens.Player.Played.Last() == "PlayActions" && player.VfxMgr.IsEnd));
            _screens.RunUntil(() => false, 0.2f);
            Assert.Empty(player.BattleEnemy.InPlayCards);
            Assert.Equal(handBefore, player.BattleEnemy.HandCardList.Count);
            Assert.True(player.BattlePlayer.IsSelfTurn);
            Assert.DoesNotContain("Echo", _screens.Opponent.Played);
        }
    }
}
