using System.IO;
using System.Linq;
using LitJson;
using Wizard.Battle.Phase;
using Wizard.Battle.UI;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Battle
{
    /// <summary>A practice battle against the computer, from the battle view's opening to its result.</summary>
    public sealed class PracticeBattleTests
    {
        private const int DECK_SIZE = 40;

        /// <summary>Elf followers of the test's own, so that a deck of owned cards fills its forty.</summary>
        private static readonly int[] ExtraCardIds = Enumerable.Range(0, 13).Select(i => 100011500 + i * 10).ToArray();

        private static void Tap(UnityEngine.GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }

        [Fact]
        public void APracticeBattleOpensInTheBattleViewAndPlaysToAResult()
        {
            var t = new BattleTestHelper().Card(70, "fighter", 1, 2, 2, 2).Card(71, "brute", 1, 3, 3, 3);
            var deck = Enumerable.Range(0, 30).Select(i => i % 2 == 0 ? 70 : 71).ToList();
            t.Prepare(deck, deck).Leaders();
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            PlayToResult(before);
            // the computer played its side: it put cards in play
            Assert.Contains(BattleLogManager.GetInstance().Entries, e => e.LogType == LogType.Play && !e.Card.IsPlayer);
        }

        /// <summary>
        /// The practice as my page's solo play page starts it: the player's deck of the deck list,
        /// the class and difficulty of the opponent on the class selection page, the start, the
        /// battle against the computer's deck of that difficulty, the finish the server answers on
        /// the result screen, which plays to its end, and its way back to my page.
        /// </summary>
        [Fact]
        public void APracticeFromThePlayersDeckReachesItsFinish()
        {
            using (var session = new ServerSession(u =>
            {
                // a full deck of an elf follower and the test's own cards, three of each, owned
                u.Name = "Player";
                for (int classId = GameServer.Apis.CLASS_ID_MIN; classId <= GameServer.Apis.CLASS_ID_MAX; classId++)
                {
                    u.Classes[classId] = new GameServer.ClassState();
                }
                var deckCards = new[] { 100011010 }.Concat(ExtraCardIds).SelectMany(id => Enumerable.Repeat(id, 3)).Take(DECK_SIZE).ToList();
                foreach (int id in deckCards.Distinct())
                {
                    u.Cards[id] = 3;
                }
                u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, LeaderSkinId = 1, Name = "Elves", Format = GameServer.Apis.FORMAT_UNLIMITED, CardIds = deckCards });
            }))
            using (var exceptions = new LoggedExceptions())
            {
                new BattleTestHelper();
                // the music of the result, as the game's set-up lists it
                GameMgr.GetIns().GetSoundMgr().CreateBGMList();
                Wizard.Data.SystemText = new SystemText();
                if (Cute.Toolbox.DeviceManager == null)
                {
                    Cute.Toolbox.DeviceManager = new UnityEngine.GameObject("Device").AddComponent<Cute.DeviceManager>();
                }
                // the player's data, as the title loads it, and the master's part the practice reads
                var load = new LoadTask();
                load.SetParameter();
                session.ConnectOk(load);
                GameMgr.GetIns().GetDataMgr().SetUserOwnCardData(Wizard.Data.Load.data.UserCardList.ToDictionary(c => c.card_id, c => c.number));
                var cards = JsonMapper.ToObject(File.ReadAllText(Path.Combine(session.Server.DataDir, "card_master.json")));
                foreach (int id in ExtraCardIds)
                {
                    cards["card_list"].Add(JsonMapper.ToObject("{\"card_id\":" + id + ",\"card_name\":\"Elf " + id + "\",\"clan\":1,\"char_type\":1,\"cost\":2,\"atk\":2,\"life\":2,\"evo_atk\":4,\"evo_life\":4,\"rarity\":1,\"card_set_id\":10000,\"base_card_id\":" + id + "}"));
                }
                CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(cards));
                PrepareMaster();
                Global.IS_LOAD_ALLDONE = true;
                GameMgr.GetIns().DestroyBattleManagements();
                BattleLogManager.GetInstance().Clear();
                var dataMgr = GameMgr.GetIns().GetDataMgr();

                // the practice card of the solo play page: the deck list, and a deck of the player's decided
                dataMgr.m_BattleType = DataMgr.BattleType.Practice;
                var deckTask = new PracticeDeckInfoTask();
                session.ConnectOk(deckTask);
                var param = new Wizard.DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(deckTask.DisplayDeckListParamData, Wizard.Data.SystemText.Get("Story_0017"), true, deckSelectEnd.OnSelectDeck, true, true, true, null, null, true, true, null, null, true, false, null);
                var deckList = Wizard.DeckListDialogWithChangeFormatCategoryUI.Create(Format.Unlimited, param, true);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => deckList.GetNowScene() == DialogBase.DialogScene.WAIT, 20f));
                var frames = UnityEngine.Object.FindObjectOfType<DeckListMenuUI>().transform.Find("_deckFrameGrid");
                Tap(frames.GetChild(0).gameObject);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().NowOpenDialog != deckList && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT, 20f));
                Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage) != null && !UIManager.GetInstance().IsLocked(), 20f));

                // the opponent's class, then its difficulty
                var page = (ClassSelectionPage)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage);
                Tap(page.transform.Find("Classes/Class2").gameObject);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT, 20f));
                var before = BattleManagerBase.GetIns();
                Tap(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject);
                var mgr = PlayToResult(before);
                Assert.Equal(2, dataMgr.GetEnemyClassId());
                Assert.NotEmpty(dataMgr.GetCurrentEnemyDeckData());
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => session.User.PracticeStartedAt == 0 && Wizard.Data.PracticeFinish.data != null, 20f));
                Assert.True(Wizard.Data.PracticeFinish.data.get_class_chara_experience > 0);
                Assert.Equal(Wizard.Data.PracticeFinish.data.class_chara_experience, session.User.Classes[1].Exp);

                // the result screen plays its animations to their end, without an exception
                bool finished = false;
                mgr.BattleResultControl.OnResultFinish += () => finished = true;
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => finished, 20f), string.Join("\n", exceptions.Messages));
                Assert.Empty(exceptions.Messages);

                // the result screen's home button leaves the battle for my page
                Tap(mgr.BattleResultControl.HomeBtnObj.buttons[0].gameObject);
                Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage && BattleManagerBase.GetIns() == null, 20f));
            }
        }

        /// <summary>
        /// The enemy's leader, seen from the back, has its spine mirrored as its character's
        /// ordinary reverse setting (0) asks, and the size correction the player's leader has.
        /// </summary>
        [Fact]
        public void TheEnemyLeadersSpineIsMirroredAndSizedAsThePlayersIs()
        {
            new BattleTestHelper().Leaders();
            Assert.Equal(0, GameMgr.GetIns().GetDataMgr().GetEnemyBattleSkillReverse());
            System.Func<Wizard.Battle.Player.ClassCharacter.ClassCharacterBase, UnityEngine.Vector3> spineScale = leader =>
                (UnityEngine.Vector3)leader.GetType().GetMethod("ConvertSpineScale", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(leader, new object[] { new UnityEngine.Vector3(6.4f, 6.4f, 20.48f) });
            UnityEngine.Vector3 player = spineScale(new Wizard.Battle.Player.ClassCharacter.PlayerClassCharacter());
            UnityEngine.Vector3 enemy = spineScale(new Wizard.Battle.Player.ClassCharacter.EnemyClassCharacter());
            Assert.Equal(-player.x, enemy.x);
            Assert.Equal(player.y, enemy.y);
            Assert.Equal(player.z, enemy.z);
        }

        /// <summary>The exceptions logged while it is open.</summary>
        private sealed class LoggedExceptions : System.IDisposable
        {
            public readonly System.Collections.Generic.List<string> Messages = new System.Collections.Generic.List<string>();

            public LoggedExceptions()
            {
                UnityEngine.Application.logMessageReceived += OnLog;
            }

            private void OnLog(string message, string stackTrace, UnityEngine.LogType type)
            {
                if (type == UnityEngine.LogType.Exception)
                {
                    Messages.Add(message + "\n" + stackTrace);
                }
            }

            public void Dispose()
            {
                UnityEngine.Application.logMessageReceived -= OnLog;
            }
        }

        /// <summary>
        /// The master's part a practice reads, as the title loads it: the computer player's files
        /// the game installs (its settings, and its deck, style and emote lists), a leader of each
        /// class with its win and lose lines, and the default emblem.
        /// </summary>
        private static void PrepareMaster()
        {
            var master = new Master();
            Wizard.Data.Master = master;
            System.Func<string, string> path = name => Cute.Toolbox.ResourcesManager.GetAssetTypePath("ai/" + name, Cute.ResourcesManager.AssetLoadPathType.Master);
            System.Func<string, System.Collections.Generic.List<string[]>> rows = name => Cute.Utility.ConvertCSV_Array(Cute.Toolbox.ResourcesManager.LoadObject<UnityEngine.TextAsset>(path(name), true).text);
            master.StartLoadAIStyleCommonParam(path("ai_style_common"));
            master.StartLoadPracticeAISettingData(path("practice_ai_setting"));
            master.AICommonFileNameList = rows("ai_common_list").Select(r => r[0]).ToList();
            master.AIAllyCommonFileNameList = rows("ai_ally_common_list").Select(r => r[0]).ToList();
            master.AIDeckFileNameList = new AIDeckFileNameList(rows("ai_deck_filelist"));
            master.AIStyleFileNameList = new AIStyleFileNameList(rows("ai_style_filelist"));
            master.AIEmoteFileNameList = new AIEmoteFileNameList(rows("ai_emote_filelist"));

            master.StartLoadClassCharaText("class_chara_text");
            var classIds = Enumerable.Range(1, ClassSelectionPage.CLASS_MAX).ToList();
            foreach (int classId in classIds)
            {
                master.ClassCharacterList.Add(new ClassCharacterMasterData(new[] { classId.ToString(), classId.ToString(), classId.ToString(), "Leader" + classId, classId.ToString(), "1", "0", "0", classId.ToString(), "0" }));
            }
            master.StartLoadEmoteData(classIds.Select(c => "emote_" + c).ToList());
            foreach (int classId in classIds)
            {
                master._emotionDic[classId.ToString()] = new[] { ClassCharaPrm.EmotionType.WIN, ClassCharaPrm.EmotionType.LOSE }
                    .ToDictionary(e => e, e => new Emotion(new[] { ((int)e).ToString(), "leader_" + e }));
            }

            typeof(Master).GetProperty("EmblemTextDic").SetValue(master, new System.Collections.Generic.Dictionary<string, string>());
            var emblems = new EmblemMgr();
            emblems.Add(new Emblem(new[] { Wizard.Data.Load.data.DefaultEmblemId.ToString(), "emblem", "emblem" }));
            typeof(Master).GetProperty("EmblemMgr").SetValue(master, emblems);
        }

        /// <summary>
        /// Waits for the battle view's new manager at its mulligan, then plays the player's side to
        /// the result: it plays what it can, sends its followers at the enemy's leader and ends its turn.
        /// </summary>
        private static BattleManagerBase PlayToResult(BattleManagerBase before)
        {
            UnityEngine.PlayerLoop.RunUntil(() => BattleManagerBase.GetIns() != before && BattleManagerBase.GetIns().GetCurrentPhase() is MulliganPhase, 60f);
            var mgr = BattleManagerBase.GetIns();
            Assert.IsType<SingleBattleMgr>(mgr);
            Assert.IsType<MulliganPhase>(mgr.GetCurrentPhase());

            var player = mgr.BattlePlayer;
            var enemy = mgr.BattleEnemy;
            mgr.MulliganSubmit();
            for (int frame = 0; frame < 20000 && !(mgr.GetCurrentPhase() is ResultPhase); frame++)
            {
                UnityEngine.PlayerLoop.RunFrame();
                if (!mgr.VfxMgr.IsEnd || !player.IsSelfTurn || mgr.IsBattleEnd)
                {
                    continue;
                }
                foreach (var card in player.HandCardList.Where(c => c.Cost <= player.Pp).ToList())
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.InitSetCard(card, true, false));
                }
                foreach (var unit in player.InPlayCards.Where(c => mgr.OperateMgr.CanAttack(c, enemy.Class)).ToList())
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.Attack(unit, enemy.Class, true));
                }
                if (!mgr.IsBattleEnd)
                {
                    mgr.VfxMgr.RegisterSequentialVfx(mgr.OperateMgr.TurnEndOperation(true));
                }
            }
            Assert.True(mgr.IsBattleEnd);
            Assert.IsType<ResultPhase>(mgr.GetCurrentPhase());
            return mgr;
        }
    }
}
