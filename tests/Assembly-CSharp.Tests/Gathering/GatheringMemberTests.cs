using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A gathering kept by its owner, through the game's own tasks against the game server
    /// stand-in: its description written by the owner and read by a member, a member removed
    /// (told so once and kept out), and a member's entry decks confirmed.
    /// </summary>
    public sealed class GatheringMemberTests : IDisposable
    {
        private readonly ServerSession _session = new ServerSession();
        private readonly GameServer.User _member;

        /// <summary>A second player, with a deck of its own numbered 1, to enter the session player's gathering.</summary>
        public GatheringMemberTests()
        {
            _member = _session.Server.Users.SignUp("gathering-member", u =>
            {
                u.Name = "Member";
                u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, Name = "Mine" });
            });
        }

        public void Dispose()
        {
            _session.Dispose();
            Certification.InitializeFileds();
        }

        private GatheringInfo SelfInfo(GameServer.User user)
        {
            _session.SignInAs(user);
            Wizard.Data.Load.data._userInfo.viewer_id = user.ViewerId;
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            return self.Info;
        }

        /// <summary>The owner's gathering made and entered by the member (with its deck 1 under the name given, when the gathering takes entries by deck).</summary>
        private GatheringInfo MakeAndEnter(bool deckEntry, string entryDeckName = null)
        {
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            rule.IsEntryDeckOnly = deckEntry;
            GatheringCreateTask create = new GatheringCreateTask();
            create.SetParameter(rule, null);
            _session.ConnectOk(create);
            GatheringInfo made = SelfInfo(_session.User);
            _session.SignInAs(_member);
            GatheringEntryTask entry = new GatheringEntryTask();
            List<DeckData> decks = null;
            if (deckEntry)
            {
                DeckData deck = new DeckData(Format.Rotation);
                deck.SetDeckID(1);
                deck.SetDeckName(entryDeckName);
                decks = new List<DeckData> { deck };
            }
            entry.SetParameter(made.Id, decks);
            _session.ConnectOk(entry);
            return made;
        }

        [Fact]
        public void TheDescriptionTheOwnerWritesIsTheOneItsMemberReads()
        {
            MakeAndEnter(false);
            Assert.Equal("", SelfInfo(_member).Description);

            _session.SignInAs(_session.User);
            GatheringUpdateDescriptionTask update = new GatheringUpdateDescriptionTask();
            update.SetParameter("Round two starts at nine");
            _session.ConnectOk(update);
            Assert.Equal("Round two starts at nine", SelfInfo(_member).Description);

            // a member writes none
            update.SetParameter("Mine now");
            _session.Connect(update);
            Assert.NotEmpty(_session.ErrorCodes);
            Assert.Equal("Round two starts at nine", SelfInfo(_session.User).Description);
        }

        [Fact]
        public void AMemberRemovedForGoodLeavesTheMemberListIsToldOnItsNextCallAndEntersNoMore()
        {
            GatheringInfo made = MakeAndEnter(false);
            _session.SignInAs(_session.User);
            GatheringKickTask kick = new GatheringKickTask();
            kick.SetParameter(_member.ViewerId.ToString(), true);
            _session.ConnectOk(kick);
            Assert.Equal(new[] { _session.User.ViewerId }, SelfInfo(_session.User).MemberList.Select(m => m.ViewerId));

            // told once, then in none
            _session.SignInAs(_member);
            _session.Connect(new GatheringGetSelfInfoTask(true));
            Assert.Equal(new[] { 5304 }, _session.ErrorCodes);
            Assert.Equal(GatheringRule.eRole.NONE, SelfInfo(_member).Role);
            GatheringEntryTask entry = new GatheringEntryTask();
            entry.SetParameter(made.Id);
            _session.Connect(entry);
            Assert.NotEmpty(_session.ErrorCodes);
            Assert.Single(SelfInfo(_session.User).MemberList);
        }

        [Fact]
        public void TheDeckAMemberEnteredWithIsConfirmedUnderItsName()
        {
            MakeAndEnter(true, "Entry deck");
            GatheringConfirmDeckListTask confirm = new GatheringConfirmDeckListTask();
            _session.ConnectOk(confirm);
            DeckData entered = Assert.Single(confirm.DisplayDeckListParamData.DeckList.Values.SelectMany(groups => groups).SelectMany(decks => decks));
            Assert.Equal("Entry deck", entered.GetDeckName());
            // the name it was entered under, not its own deck's
            Assert.Equal("Mine", _member.Decks[0].Name);
        }
    }
}
