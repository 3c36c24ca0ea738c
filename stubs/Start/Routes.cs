// The player's ways on from my page, named by the start's second argument: each a list of steps, a
// step waiting until the screen shows what it needs, then doing what a player does there.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Start
{
    public sealed partial class Route
    {
        private sealed class Step
        {
            public string Name;
            public Func<bool> Ready;
            public Action Do;
        }

        /// <summary>A player's pace: a step is taken a second after the one before at the earliest.</summary>
        private const float PACE = 1f;

        private readonly List<Step> m_Steps = new List<Step>();
        private int m_Next;
        private float m_LastAt = -1f;

        /// <summary>True for a way whose steps start at the title, before my page is reached (else they start once my page's footer has answered).</summary>
        public bool FromTitle { get; private set; }

        /// <summary>The ways the start knows: my page alone, or on to a free match, a practice, my page's screens, the decks, the arena, the social screens, the packs, the story, the purchases or the settings.</summary>
        public static Route Make(string name, Player player)
        {
            Route route = new Route();
            switch (name)
            {
                case "mypage":
                    break;
                case "free-match":
                    route.FreeMatch(player);
                    break;
                case "rank-match":
                    route.RankMatch(player);
                    break;
                case "practice":
                    route.Practice(player, 5, route.LogAndSettings);
                    break;
                case "practice-retire": route.Practice(player, 2, route.RetireFromMenu); break;
                case "tutorial":
                    route.Tutorial(player);
                    break;
                case "story":
                    route.Story(player);
                    break;
                case string story when story.StartsWith("story-"):
                    route.Story(player, int.Parse(story.Substring("story-".Length)));
                    break;
                case "social":
                    route.Social(player);
                    break;
                case "screens":
                    route.Screens(player);
                    break;
                case "decks":
                    route.Decks(player);
                    break;
                case "arena":
                    route.Arena(player);
                    break;
                case "colosseum":
                    route.Colosseum(player);
                    break;
                case "colosseum-rounds":
                    route.ColosseumRounds(player);
                    break;
                case "colosseum-final":
                    route.ColosseumFinal(player);
                    break;
                case "colosseum-chaos":
                    route.ColosseumChaos(player);
                    break;
                case "colosseum-kinds":
                    route.ColosseumKinds(player);
                    break;
                case "colosseum-take-two":
                    route.ColosseumKind(player, GameServer.Apis.COLOSSEUM_FORMAT_TWO_PICK);
                    break;
                case "colosseum-hall-of-fame":
                    route.ColosseumKind(player, GameServer.Apis.COLOSSEUM_FORMAT_HOF);
                    break;
                case "colosseum-windfall":
                    route.ColosseumKind(player, GameServer.Apis.COLOSSEUM_FORMAT_WINDFALL);
                    break;
                case "sealed-match":
                    route.SealedMatch(player);
                    break;
                case "sealed-run":
                    route.SealedRun(player);
                    break;
                case "twopick-run":
                    route.TwoPickWholeRun(player);
                    break;
                case "settings":
                    route.Settings(player);
                    break;
                case "packs":
                    route.Packs(player);
                    break;
                case "purchases":
                    route.Purchases(player);
                    break;
                case "missions":
                    route.Missions(player);
                    break;
                case "events":
                    route.Events(player);
                    break;
                case "battlepass":
                    route.BattlePass(player);
                    break;
                case "exchanges":
                    route.Exchanges(player);
                    break;
                case "quest":
                    route.Quest(player);
                    break;
                case "puzzle":
                    route.Puzzle(player);
                    break;
                case "room":
                    route.Room(player);
                    break;
                case "room-match":
                    route.RoomMatch(player);
                    break;
                case "room-battle":
                    route.RoomBattle(player);
                    break;
                case "room-rules":
                    route.RoomRules(player);
                    break;
                case "room-twopick": route.RoomTwoPick(player); break;
                case "room-twopick-chaos": route.RoomTwoPickChaos(player); break;
                case "offline-tournament": route.OfflineTournament(player); break;
                case "offline-tournament-rounds": route.OfflineTournamentRounds(player); break;
                case "offline-tournament-watch": route.OfflineTournamentWatch(player); break;
                case "offline-tournament-schedule": route.OfflineTournamentSchedule(player); break;
                case "gathering": route.Gathering(player); break;
                case "gathering-battle": route.Gathering(player, true); break;
                case "gathering-tournament": route.GatheringTournamentRun(player); break;
                case "gathering-watch": route.GatheringWatchRun(player); break;
                case "gathering-double": route.GatheringDoubleRun(player); break;
                case "gathering-tournament-watch": route.GatheringTournamentWatchRun(player); break;
                case "gathering-double-four": route.GatheringDoubleFourRun(player); break;
                case "gathering-manage": route.GatheringManageRun(player); break;
                case "gathering-invite": route.GatheringInviteRun(player); break;
                case "room-ban": route.RoomBan(player); break;
                case "room-rematch": route.RoomRematchWay(player); break;
                case "room-disconnect": route.RoomDisconnect(player); break;
                case "room-watch": route.RoomWatch(player); break;
                case "room-watch-decks": route.RoomWatchDecks(player); break;
                case "room-watch-twopick": route.RoomWatchTwoPick(player); break;
                case "activities": route.Activities(player); break;
                case "back-flow": route.BackFlow(player); break;
                case "friend-recruit": route.FriendRecruit(player); break;
                case "friend-recruit-pair": route.FriendRecruitPair(player); break;
                case "share-event": route.ShareEventPage(player); break;
                case "friend-recruit-refuse": route.FriendRecruitRefuse(player); break;
                case "deck-share": route.DeckShare(player); break;
                case "my-screens": route.MyScreens(player); break;
                case "phone-bind": route.PhoneBind(player); break;
                case "practice-cut": route.Practice(player); route.CutOff(); break;
                case "free-match-cut": route.FreeMatch(player); route.CutOff(); break;
                case "battle-resume": route.BattleRecovery(player, true); break;
                case "battle-retire": route.BattleRecovery(player, false); break;
                case "room-cut": route.RoomCreate(player); route.RoomDeck(player); break;
                case "room-back": route.RoomRecovery(player, true); break;
                case "room-give-up": route.RoomRecovery(player, false); break;
                case "replay":
                    route.Replay(player);
                    break;
                default:
                    throw new ArgumentException("no such way: " + name);
            }
            return route;
        }

        /// <summary>True when every step is done.</summary>
        public bool Done
        {
            get { return m_Next >= m_Steps.Count; }
        }

        /// <summary>Does the next step once it is ready; its name (null for one that tells itself), or null while it waits.</summary>
        public string Run()
        {
            if (m_LastAt < 0f)
            {
                m_LastAt = Time.time;
            }
            if (Done || Time.time - m_LastAt < PACE || !m_Steps[m_Next].Ready())
            {
                return null;
            }
            m_LastAt = Time.time;
            Step step = m_Steps[m_Next++];
            if (step.Do != null)
            {
                step.Do();
            }
            return step.Name;
        }

        /// <summary>The first deck of the deck list that may go into the battle.</summary>
        private static UIButton FirstDeck(Wizard.DeckListMenuUI decks)
        {
            foreach (KeyValuePair<UIButton, DeckData> frame in PrefabBuilder.Get<List<KeyValuePair<UIButton, DeckData>>>(decks, "_frames"))
            {
                if (frame.Key != null && frame.Key.isEnabled && frame.Key.gameObject.activeInHierarchy && frame.Value != null && frame.Value.IsUsable())
                {
                    return frame.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// A practice against the computer from the solo play page: its practice panel, the
        /// first deck that may be played and its confirmation, the opponent's class and its
        /// difficulty; then the battle against the computer (on the player's turn of that number,
        /// first what onTurn adds), to its result and back to my page.
        /// </summary>
        private void Practice(Player player, int turn = 0, Action<Player> onTurn = null)
        {
            MyPageItem page = null;
            Add(null, () => true,
                () => player.TapFooter(UIManager.GetInstance()._Footer, Wizard.Footer.Kind.Story));
            Add("tap on the practice", () => (page = UnityEngine.Object.FindObjectOfType<MyPageItemSoroPlay>()) != null && page.gameObject.activeInHierarchy,
                () => player.Tap(page, "_practiceButton"));
            Wizard.DeckListMenuUI decks = null;
            Add("tap on the first deck that may be played", () => (decks = UnityEngine.Object.FindObjectOfType<Wizard.DeckListMenuUI>()) != null && FirstDeck(decks) != null,
                () => player.Tap(FirstDeck(decks)));
            Add("tap on the opponent's class", () => UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage) != null,
                () => player.Tap(UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage).transform.Find("Classes/Class2")));
            Add("battle", () => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle);
            PlayBattle(player, turn: turn, onTurn: onTurn);
        }

        private void Add(string name, Func<bool> ready, Action action = null)
        {
            m_Steps.Add(new Step { Name = name, Ready = ready, Do = action });
        }
    }
}
