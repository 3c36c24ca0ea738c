using System;
using System.Collections.Generic;
using Wizard;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A leader's emote in a network battle.</summary>
    public sealed class EmoteTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public EmoteTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            _session.Dispose();
        }

        /// <summary>
        /// The opponent's emote, sent as a chat stamp and relayed by the node server, shows as the
        /// opponent's line on the player's battle view.
        /// </summary>
        [Fact]
        public void TheOpponentsEmoteShowsOnThePlayersScreen()
        {
            _screens.MatchInTheBattleView();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            // the greeting of the opponent's leader skin, its line's text as the title loads the texts
            int skinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(player.BattleEnemy.Class.CharaId).skin_id;
            Wizard.Data.Master._emotionDic[skinId.ToString()] = new Dictionary<ClassCharaPrm.EmotionType, Emotion>
            {
                { ClassCharaPrm.EmotionType.GREET, new Emotion(new[] { "1", "leader_greet" }) },
            };
            Wizard.Data.Master.EmoteWordDic = new Dictionary<string, string> { { "leader_greet", "Hello" } };

            _screens.AsOpponent(() => _screens.Opponent.Mgr.NetworkSender.SendChatStamp((int)ClassCharaPrm.EmotionType.GREET));
            NguiObjs line = player.BattleUIContainer.GetComponentInChildren<EmoteUI>().EmoteTextE;
            Assert.True(_screens.RunUntil(() => line.gameObject.activeSelf));
            Assert.Equal("Hello", line.labels[0].text);
        }
    }
}
