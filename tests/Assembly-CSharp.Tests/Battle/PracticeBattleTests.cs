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
        [Fact]
        public void APracticeBattleOpensInTheBattleViewAndPlaysToAResult()
        {
            var t = new BattleTestHelper().Card(70, "fighter", 1, 2, 2, 2).Card(71, "brute", 1, 3, 3, 3);
            var deck = Enumerable.Range(0, 30).Select(i => i % 2 == 0 ? 70 : 71).ToList();
            t.Prepare(deck, deck);
            Global.IS_LOAD_ALLDONE = true;
            GameMgr.GetIns().DestroyBattleManagements();
            var before = BattleManagerBase.GetIns();
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Battle);
            var mgr = PlayToResult(before);
            // the computer played its side: it put cards in play
            Assert.Contains(BattleLogManager.GetInstance().Entries, e => e.LogType == LogType.Play && !e.Card.IsPlayer);
        }

        /// <summary>
        /// The practice as my page's solo play page starts it: the player's deck of the deck list,
        /// the class and difficulty of the opponent on the class selection page, the start, the
        /// battle against the computer's deck of that difficulty, and the finish the server answers.
        /// </summary>
        [Fact]
        public void APracticeFromThePlayersDeckReachesItsFinish()
        {
            using (var session = new ServerSession(u =>
            {
                u.Name = "Player";
                u.Cards[100011010] = 3;
                u.Cards[100011020] = 3;
                u.Decks.Add(new GameServer.Deck { DeckNo = 1, ClassId = 1, LeaderSkinId = 1, Name = "Elves", Format = GameServer.Apis.FORMAT_ROTATION, CardIds = Enumerable.Range(0, 30).Select(i => i % 2 == 0 ? 100011010 : 100011020).ToList() });
            }))
            {
                {
                    new BattleTestHelper();
                    Wizard.Data.SystemText = new SystemText();
                    if (Cute.Toolbox.DeviceManager == null)
                    {
                        Cute.Toolbox.DeviceManager = new UnityEngine.GameObject("Device").AddComponent<Cute.DeviceManager>();
                    }
                    // the player's data, as the title loads it, and the master's part the practice reads
                    var load = new LoadTask();
                    load.SetParameter();
                    session.ConnectOk(load);
                    CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(JsonMapper.ToObject(File.ReadAllText(Path.Combine(session.Server.DataDir, "card_master.json")))));
                    PrepareMaster();
                    Global.IS_LOAD_ALLDONE = true;
                    GameMgr.GetIns().DestroyBattleManagements();
                    BattleLogManager.GetInstance().Clear();
                    var dataMgr = GameMgr.GetIns().GetDataMgr();

                    // the practice card of the solo play page: the deck list, and a deck of the player's decided
                    dataMgr.m_BattleType = DataMgr.BattleType.Practice;
                    var deckTask = new PracticeDeckInfoTask();
                    session.ConnectOk(deckTask);
                    DeckData deck = deckTask.DisplayDeckListParamData.GetDeckListByAttributeNoEmpty(DeckAttributeType.CustomDeck).Single();
                    deckSelectEnd.PracticeDeckSelectEnd(deck, false);
                    Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage) != null && !UIManager.GetInstance().IsLocked(), 20f));

                    // the opponent's class, then its difficulty
                    var page = (ClassSelectionPage)UIManager.GetInstance().GetUIBase(UIManager.ViewScene.ClassSelectionPage);
                    UICamera.Notify(page.transform.Find("Classes/Class2").gameObject, "OnClick", null);
                    Assert.True(UnityEngine.PlayerLoop.RunUntil(() => UIManager.GetInstance().NowOpenDialog != null && UIManager.GetInstance().NowOpenDialog.GetNowScene() == DialogBase.DialogScene.WAIT, 20f));
                    var before = BattleManagerBase.GetIns();
                    UICamera.Notify(UIManager.GetInstance().NowOpenDialog.transform.Find("ButtonBase/Button1").gameObject, "OnClick", null);
                    var mgr = PlayToResult(before);
                    Assert.Equal(2, dataMgr.GetEnemyClassId());
                    Assert.NotEmpty(dataMgr.GetCurrentEnemyDeckData());
                    Assert.True(UnityEngine.PlayerLoop.RunUntil(() => session.User.PracticeStartedAt == 0 && Wizard.Data.PracticeFinish.data != null, 20f));
                    Assert.True(Wizard.Data.PracticeFinish.data.get_class_chara_experience > 0);
                    Assert.Equal(Wizard.Data.PracticeFinish.data.class_chara_experience, session.User.Classes[1].Exp);
                }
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
