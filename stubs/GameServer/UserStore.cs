// Stand-in for the game server's user database: every user's account and progress, kept in memory
// and, when a state file is named, written to it after each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public sealed class User
    {
        public int ViewerId { get; set; }
        public int ShortUdid { get; set; }
        public string Udid { get; set; } = "";
        public string Uid { get; set; } = "";
        public string SessionId { get; set; } = "";
        public string Name { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public string AppVersion { get; set; } = "";
        public int TutorialStep { get; set; }
        /// <summary>The emblem and the degree (title) the user shows, of the master's emblem_data and degree_data.</summary>
        public long EmblemId { get; set; } = 1;
        public int DegreeId { get; set; } = 1;
        /// <summary>The last action the user reported within the tutorial's step.</summary>
        public int TutorialActionNumber { get; set; }
        public int TosAgreedId { get; set; }
        public int PolicyAgreedId { get; set; }
        public int KorAuthorityAgreedId { get; set; }
        public int Crystal { get; set; }
        public int Rupy { get; set; }
        public int RedEther { get; set; }
        public long CreatedAt { get; set; }
        public long LastLoginAt { get; set; }
        public long DownloadStartedAt { get; set; }
        public long DownloadFinishedAt { get; set; }
        public int DownloadCount { get; set; }
        public Dictionary<int, int> Cards { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> Items { get; set; } = new Dictionary<int, int>();
        public List<Deck> Decks { get; set; } = new List<Deck>();
        /// <summary>Whether decks take foil copies first.</summary>
        public bool IsFoilPreferred { get; set; }
        /// <summary>The sleeves and leader skins the user owns.</summary>
        public List<long> Sleeves { get; set; } = new List<long>();
        public List<int> LeaderSkins { get; set; } = new List<int>();
        /// <summary>Whether the user allows push notifications (1) or not (0).</summary>
        public int AllowPush { get; set; }
        /// <summary>The contest quizzes the user answered: the quiz's id, the candidate chosen.</summary>
        public Dictionary<int, int> ContestVotes { get; set; } = new Dictionary<int, int>();
        /// <summary>How many times each item shop product was bought, by purchase id.</summary>
        public Dictionary<int, int> ItemPurchases { get; set; } = new Dictionary<int, int>();
        /// <summary>How many times each built deck and exchange product was bought, by product id.</summary>
        public Dictionary<int, int> BuildDeckPurchases { get; set; } = new Dictionary<int, int>();
        public Dictionary<int, int> ExchangePurchases { get; set; } = new Dictionary<int, int>();
        /// <summary>The card pack points by pack id, and the cards exchanged for them.</summary>
        public Dictionary<int, int> GachaPoints { get; set; } = new Dictionary<int, int>();
        public List<int> GachaPointCards { get; set; } = new List<int>();
        /// <summary>The spot card points, and the cards exchanged for them.</summary>
        public int SpotCardPoints { get; set; } = Apis.SPOT_CARD_POINT_START;
        public List<int> SpotCardsExchanged { get; set; } = new List<int>();
        /// <summary>Each class's level, experience and leader skin, by class id.</summary>
        public Dictionary<int, ClassState> Classes { get; set; } = new Dictionary<int, ClassState>();
        /// <summary>The rank in each ranked format, by the format's code (the client's Format + 1).</summary>
        public Dictionary<int, RankState> Ranks { get; set; } = new Dictionary<int, RankState>();
        /// <summary>The battle fields the user has opened.</summary>
        public List<string> OpenBattleFieldIds { get; set; } = new List<string>();
        /// <summary>Presents waiting in the present box, and those already received.</summary>
        public List<Present> Presents { get; set; } = new List<Present>();
        public List<Present> PresentHistory { get; set; } = new List<Present>();
        public int NextPresentId { get; set; } = 1;
        /// <summary>The day (days since 1970, server time) of the last daily login bonus, and how many were given.</summary>
        public long LoginBonusDay { get; set; }
        public int LoginBonusCount { get; set; }
        /// <summary>The viewer ids of the user's friends.</summary>
        public List<int> Friends { get; set; } = new List<int>();
        /// <summary>Friend requests the user sent and those sent to them, waiting for an answer.</summary>
        public List<FriendApply> SentApplies { get; set; } = new List<FriendApply>();
        public List<FriendApply> ReceivedApplies { get; set; } = new List<FriendApply>();
        public int NextFriendApplyId { get; set; } = 1;
        /// <summary>The missions the user has now, with how far each is done.</summary>
        public List<MissionState> Missions { get; set; } = new List<MissionState>();
        /// <summary>How the user's cleared missions are received: 0 one by one on the mission screen, 1 at once into the present box.</summary>
        public int MissionReceiveType { get; set; } = 1;
        /// <summary>The highest level of each achievement whose reward the user received, by achievement type.</summary>
        public Dictionary<int, int> AchievementLevels { get; set; } = new Dictionary<int, int>();
        /// <summary>The user's sealed arena run.</summary>
        public SealedRun Sealed { get; set; } = new SealedRun();
        /// <summary>The user's take-two run.</summary>
        public TwoPickRun TwoPick { get; set; } = new TwoPickRun();
        /// <summary>The user's place in the colosseum held.</summary>
        public ColosseumRun Colosseum { get; set; } = new ColosseumRun();
        /// <summary>The quest stage started last, and each quest mission's count.</summary>
        public int QuestStageId { get; set; }
        /// <summary>The story's chapters the user has finished, by story id.</summary>
        public List<int> StoriesFinished { get; set; } = new List<int>();
        /// <summary>The story chapters started last (story/start), finished by story/finish.</summary>
        public List<int> StoriesStarted { get; set; } = new List<int>();
        /// <summary>The lottery boxes the user has opened, by their mission.</summary>
        public List<int> LotteryReceived { get; set; } = new List<int>();
        /// <summary>The beginner and friend missions whose reward the user was sent.</summary>
        public List<int> BeginnerMissionsRewarded { get; set; } = new List<int>();
        /// <summary>When the user came back after a long time away (0: never), the returning player's event's start.</summary>
        public long BackFlowAt { get; set; }
        /// <summary>The returning player's event's days (1 on) the user came to my page, and those whose reward was sent.</summary>
        public List<int> BackFlowDays { get; set; } = new List<int>();
        public List<int> BackFlowDaysRewarded { get; set; } = new List<int>();
        /// <summary>The friend recruit event: the new players asking this old player to recruit them, those it invited and those it recruited.</summary>
        public List<int> RecruitApplies { get; set; } = new List<int>();
        public List<int> RecruitInvites { get; set; } = new List<int>();
        public List<int> Recruited { get; set; } = new List<int>();
        /// <summary>The old player who recruited this new player (0: none), the recruit gifts bought and the recruit missions rewarded.</summary>
        public int Recruiter { get; set; }
        public int RecruitGiftsBought { get; set; }
        public List<int> RecruitMissionsRewarded { get; set; } = new List<int>();
        // The shares the player made, and the share event's levels whose rewards it took.
        public int ShareCount { get; set; }
        public List<int> ShareRewardsReceived { get; set; } = new List<int>();
        public Dictionary<int, int> QuestMissionCounts { get; set; } = new Dictionary<int, int>();
        /// <summary>The quest stage started last is being fought (started, not finished).</summary>
        public bool QuestUnderWay { get; set; }
        /// <summary>The quest points the user has gathered.</summary>
        public int QuestPoint { get; set; }
        /// <summary>The puzzle quest started last and not yet finished, 0 when none is.</summary>
        public int PuzzleQuestId { get; set; }
        /// <summary>The puzzle quests the user has cleared.</summary>
        public List<int> PuzzlesCleared { get; set; } = new List<int>();
        /// <summary>When the practice battle under way started (server time), 0 when none is.</summary>
        public long PracticeStartedAt { get; set; }
        /// <summary>The user's battle pass of the season.</summary>
        public BattlePassState BattlePass { get; set; } = new BattlePassState();
        /// <summary>My page's backgrounds, each slot its background and music ({ bg id, bgm id }, 0 when empty), and whether my page picks one at random.</summary>
        public List<int[]> MainBackgrounds { get; set; } = new List<int[]>();
        public bool IsMainBackgroundRandom { get; set; }
        /// <summary>The user's phone binding: the code sent last and the number bound.</summary>
        public PhoneBindState PhoneBind { get; set; } = new PhoneBindState();
        /// <summary>The data link's password (its digest, empty until set), the votes the user cast (the vote's id, the player voted for) and the messages between the user and friends.</summary>
        public string TransitionPassword { get; set; } = "";
        public Dictionary<int, int> Votes { get; set; } = new Dictionary<int, int>();
        public List<FriendMessage> FriendMessages { get; set; } = new List<FriendMessage>();
    }

    /// <summary>A sealed arena run: entered, the class, the cards drawn and lent, the deck, the battles and the end.</summary>
    public sealed class SealedRun
    {
        public const int SEALED_CARD_ID_OFFSET = 1000000000;

        public bool IsJoin { get; set; }
        public bool IsRetire { get; set; }
        public int ClassId { get; set; }
        public List<SealedCard> Cards { get; set; } = new List<SealedCard>();
        /// <summary>The deck in the client's sealed card ids.</summary>
        public List<int> DeckCardIds { get; set; } = new List<int>();
        public int WinCount { get; set; }
        public int LoseCount { get; set; }
        public List<int> RewardCardCandidates { get; set; } = new List<int>();
    }

    public sealed class SealedCard
    {
        public int CardId { get; set; }
        public bool IsPhantom { get; set; }
        public int Number { get; set; }
    }

    /// <summary>A friend request: its id (given by the one asked), the other player and when it was sent.</summary>
    public sealed class FriendApply
    {
        public int ApplyId { get; set; }
        public int ViewerId { get; set; }
        public long CreatedAt { get; set; }
    }

    public sealed class MissionState
    {
        public int MissionId { get; set; }
        public int Count { get; set; }
    }

    /// <summary>One present of the present box: goods of a kind, how many, and its message.</summary>
    public sealed class Present
    {
        public int PresentId { get; set; }
        public int RewardType { get; set; }
        public long RewardDetailId { get; set; }
        public int RewardCount { get; set; }
        public string Message { get; set; } = "";
        public long CreatedAt { get; set; }
        public long ReceivedAt { get; set; }
    }

    public sealed class ClassState
    {
        public int Level { get; set; } = 1;
        public int Exp { get; set; }
        public int LeaderSkinId { get; set; }
    }

    public sealed class RankState
    {
        public int Rank { get; set; } = 1;
        public int BattlePoint { get; set; }
        public int MasterPoint { get; set; }
        public int MaxSuccessiveWin { get; set; }
        public int SuccessiveWin { get; set; }
        public int Wins { get; set; }
        public int Losses { get; set; }
    }

    public sealed class Deck
    {
        public int DeckNo { get; set; }
        public int ClassId { get; set; }
        public string Name { get; set; } = "";
        /// <summary>The deck's format code (the client's Format + 1).</summary>
        public int Format { get; set; } = 1;
        public long SleeveId { get; set; }
        public int LeaderSkinId { get; set; }
        public List<int> CardIds { get; set; } = new List<int>();
    }

    public sealed class UserStore
    {
        private readonly object _lock = new object();
        private readonly string _stateFile;
        private Dictionary<int, User> _users = new Dictionary<int, User>();
        private int _nextViewerId = 100000001;

        public UserStore(string stateFile)
        {
            _stateFile = stateFile;
            if (!string.IsNullOrEmpty(_stateFile) && File.Exists(_stateFile))
            {
                List<User> saved = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(_stateFile));
                _users = saved.ToDictionary(u => u.ViewerId);
                if (_users.Count > 0)
                {
                    _nextViewerId = _users.Keys.Max() + 1;
                }
            }
        }

        /// <summary>The user of a device, made on its first sign-up.</summary>
        public User SignUp(string udid, Action<User> firstSetup)
        {
            lock (_lock)
            {
                User user = _users.Values.FirstOrDefault(u => u.Udid == udid);
                if (user == null)
                {
                    user = new User();
                    user.ViewerId = _nextViewerId++;
                    user.ShortUdid = Math.Abs(udid.GetHashCode() % 1000000000);
                    user.Udid = udid;
                    user.CreatedAt = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                    firstSetup(user);
                    _users.Add(user.ViewerId, user);
                }
                user.SessionId = Guid.NewGuid().ToString("N");
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                if (user.LastLoginAt > 0 && now - user.LastLoginAt >= Apis.BACK_FLOW_AWAY_SECONDS)
                {
                    Apis.BackFlowStart(user, now);
                }
                user.LastLoginAt = now;
                Save();
                return user;
            }
        }

        public User Find(int viewerId)
        {
            lock (_lock)
            {
                User user;
                return _users.TryGetValue(viewerId, out user) ? user : null;
            }
        }

        /// <summary>Every user, as the rankings list them.</summary>
        public List<User> All()
        {
            lock (_lock)
            {
                return _users.Values.ToList();
            }
        }

        /// <summary>Changes a user under the store's lock and keeps the change.</summary>
        public void Update(User user, Action<User> change)
        {
            lock (_lock)
            {
                change(user);
                Save();
            }
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(_stateFile))
            {
                return;
            }
            File.WriteAllText(_stateFile, JsonSerializer.Serialize(_users.Values.ToList()));
        }
    }
}
