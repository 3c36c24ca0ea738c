/*
 * Builds the game's state after boot, for each test, around a Server started on a free port. The
 * constructor resets the player loop and Data, points the client at the server, certifies, and
 * creates the Toolbox managers with audio pools and the GameMgr. It then loads a master with one
 * class leader, emotes, degrees and emblems, registers a one-card CardMaster, and signs up two
 * users with a twelve-card deck each. ConnectOk runs the game loop until a task answers;
 * DoMatching and Pair call free-battle matching as each user in turn and leave Player signed in.
 * Dispose unwinds the globals and stops the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cute;
using GameServer;
using LitJson;
using UnityEngine;
using Wizard;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// The game as it stands after its boot, against the server stand-in (application and node
    /// server) on a free port: the managers the boot makes, the screens' manager, a master with
    /// one leader and the test's cards, and two players of the server with a deck each.
    /// </summary>
    internal sealed class NetBattleSession : IDisposable
    {
        /// <summary>
        /// One class and one card. The card master built below holds only FIGHTER_ID, so every card
        /// of the twelve-card decks resolves.
        /// </summary>
        public const int CLASS_ID = 1;
        public const int FIGHTER_ID = 100;
        public const int DECK_SIZE = 12;

        public readonly Server Server;
        public readonly NetworkManager NetworkManager;
        public readonly GameServer.User Player;
        public readonly GameServer.User Opponent;

        public NetBattleSession()
        {
            // Resets the player loop before anything registers with it.
            PlayerLoop.Reset();
            Wizard.Data.Initialize();
            Wizard.Data.SystemText = new SystemText();
            Wizard.Data.CurrentFormat = Format.Unlimited;
            // Port 0 asks for any free port, so the application URL is built from HostAndPort
            // after Start rather than from a fixed number.
            Server = new Server(0);
            Server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(Server.HostAndPort + Server.AppPath);
            // Credentials are reinitialized before NetworkManager certifies against the new
            // server.
            Certification.InitializeFileds();
            NetworkManager = new GameObject("_Network").AddComponent<NetworkManager>();
            NetworkManager.gameObject.AddComponent<TaskManager>();
            NetworkManager.Certification();

            GameObject boot = new GameObject("_Boot");
            Cute.Toolbox.AssetManager = boot.AddComponent<Cute.AssetManager>();
            Cute.Toolbox.ResourcesManager = boot.AddComponent<Cute.ResourcesManager>();
            Cute.Toolbox.DeviceManager = boot.AddComponent<Cute.DeviceManager>();
            Cute.Toolbox.AudioManager = boot.AddComponent<Cute.AudioManager>();
            foreach (string pool in new[] { "_bgmParent", "_seParent", "_voiceParent" })
            {
                // Each pool gets a parent object with one CriAtomSource child named pool plus "0".
                // The parent is then written into the AudioManager field of the same name.
                GameObject parent = PrefabBuilder.Child(boot, pool);
                PrefabBuilder.Child<CriAtomSource>(parent, pool + "0");
                PrefabBuilder.Set(Cute.Toolbox.AudioManager, pool, parent);
            }
            Cute.Toolbox.MovieManager = boot.AddComponent<Cute.MovieManager>();
            GameObject game = new GameObject("_Game");
            game.AddComponent<UIManager>();
            game.AddComponent<VideoHostingUtil>();
            GameMgr.CreateIns();
            GameMgr.GetIns().CreateMgrIns(new GameObject("GameMgr"));
            // The GameMgr's managers are created and its battle managements torn down at once, and
            // the battle type is preset to FreeBattle to match the free-battle matching used
            // below.
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.FreeBattle;
            // Marks loading as done. Dispose sets it back to false.
            Global.IS_LOAD_ALLDONE = true;

            Wizard.Data.Master = new Master();
            Wizard.Data.Master.StartLoadClassCharaText("class_chara_text");
            // the leader of the class, as the class character master names it
            Wizard.Data.Master.ClassCharacterList.Add(new ClassCharacterMasterData(new[] { CLASS_ID.ToString(), CLASS_ID.ToString(), CLASS_ID.ToString(), "Leader", "1", "1", "0", "0", "1", "0" }));
            Wizard.Data.Master.StartLoadEmoteData(new List<string> { "emote_" + CLASS_ID });
            // the degrees, emblems and honours the battle's start screen shows, from the tables the
            // server serves, with their names (the title loads those along with the card texts)
            foreach (string table in new[] { "text/degreetext", "text/emblemtext", "degree/degree_data", "emblem/emblem_data", "zenvalor/nt_honour" })
            {
                // Each table path is served from the server's master data folder.
                // Resources.Provide gets a lambda that reads the file only when that path is
                // requested.
                string file = System.IO.Path.Combine(Server.DataDir, "patch", "AssetBundles", "master", table);
                Resources.Provide(table, () => new TextAsset(System.IO.File.ReadAllText(file)));
            }
            // These two loaders are not public, so they are called by reflection. If either is
            // renamed, GetMethod returns null and the Invoke call throws NullReferenceException.
            typeof(Master).GetMethod("StartLoadDegreeText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Wizard.Data.Master, new object[] { "text/degreetext" });
            typeof(Master).GetMethod("StartLoadEmblemText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Wizard.Data.Master, new object[] { "text/emblemtext" });
            Wizard.Data.Master.StartLoadDegree("degree/degree_data");
            Wizard.Data.Master.StartLoadEmblem("emblem/emblem_data");
            // A single card built field by field in the shape the card list JSON takes. It is
            // wrapped as {"card_list":[...]} and registered as the Default master.
            JsonData fighter = new JsonData();
            fighter["card_id"] = FIGHTER_ID;
            fighter["card_name"] = "fighter";
            fighter["clan"] = CLASS_ID;
            fighter["char_type"] = 1;
            fighter["cost"] = 1;
            fighter["atk"] = 1;
            fighter["life"] = 2;
            fighter["evo_atk"] = 3;
            fighter["evo_life"] = 4;
            fighter["rarity"] = 1;
            fighter["skill"] = "";
            fighter["skill_condition"] = "";
            fighter["skill_target"] = "";
            fighter["skill_option"] = "";
            fighter["skill_preprocess"] = "";
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(JsonMapper.ToObject("{\"card_list\":[" + fighter.ToJson() + "]}")));
            // Empties the battle log singleton before any battle runs.
            Wizard.Battle.UI.BattleLogManager.GetInstance().Clear();

            // Opponent is signed up first and Player second. Player ends up signed in, and
            // DoMatching restores that after every call.
            Opponent = SignUp("opponent", "Opponent");
            Player = SignUp("player", "Player");
            SignInAs(Player);
        }

        public void Dispose()
        {
            // Tears down roughly in reverse of construction: the network agent and battle
            // managements, then the globals, credentials and server, and the player loop last.
            ToolboxGame.DestroyNetworkAgent();
            GameMgr.GetIns().DestroyBattleManagements();
            GameMgr.GetIns().SetNetworkUserInfoData(null);
            Global.IS_LOAD_ALLDONE = false;
            Wizard.Data.Master = null;
            Wizard.Data.Load = null;
            Cute.Toolbox.DeviceManager = null;
            Certification.InitializeFileds();
            Server.Dispose();
            PlayerLoop.Reset();
        }

        private GameServer.User SignUp(string udid, string name)
        {
            return Server.Users.SignUp(udid, u =>
            {
                u.Name = name;
                // Each user gets the class and deck 1, twelve copies of FIGHTER_ID in the
                // unlimited format.
                u.Classes[CLASS_ID] = new ClassState();
                u.Decks.Add(new Deck { DeckNo = 1, ClassId = CLASS_ID, Format = Apis.FORMAT_UNLIMITED, CardIds = Enumerable.Repeat(FIGHTER_ID, DECK_SIZE).ToList() });
            });
        }

        /// <summary>The requests that follow are the given player's.</summary>
        public void SignInAs(GameServer.User user)
        {
            Certification.Udid = user.Udid;
            Certification.ViewerId = user.ViewerId;
            Certification.SessionId = user.SessionId;
        }

        /// <summary>Sends the task and waits for its answer, which must be a success.</summary>
        public void ConnectOk(NetworkTask task)
        {
            List<int> codes = new List<int>();
            // The callbacks record 0 for success, the negated result for the second callback and
            // the raw code for the third. The loop runs until something is recorded and
            // NetworkManager no longer reports a connection, with a 20f limit. Exactly one 0 must
            // be recorded.
            NetworkManager.StartCoroutine(NetworkManager.Connect(task, r => codes.Add(0), r => codes.Add(-(int)r), c => codes.Add(c), true, false, false, true));
            Assert.True(PlayerLoop.RunUntil(() => codes.Count > 0 && !NetworkManager.isConnect, 20f));
            Assert.Equal(new[] { 0 }, codes);
        }

        /// <summary>The user's data (load/index), and the honours, which know which of them the user has.</summary>
        public void LoadUserData()
        {
            LoadTask load = new LoadTask();
            load.SetParameter();
            ConnectOk(load);
            // Must follow ConnectOk(load), since the honours depend on the loaded user data.
            Wizard.Data.Master.StartLoadNtHonour("zenvalor/nt_honour");
        }

        /// <summary>A do_matching of the free battle as the user; its answer is in Data.DoMatchingDetail.</summary>
        public DoMatchingDetail DoMatching(GameServer.User user, int needInit)
        {
            // Signs in as the given user for this one request and switches back to Player before
            // returning. The result is the shared Data.DoMatchingDetail, so read it before the
            // next matching call.
            SignInAs(user);
            FreeBattleDoMatchingTask task = new FreeBattleDoMatchingTask();
            task.SetParameter(1, needInit, (int)Matching.DO_MATCHING_LOG.FIRST);
            ConnectOk(task);
            SignInAs(Player);
            return Wizard.Data.DoMatchingDetail.data;
        }

        /// <summary>Both players ask the free battle's matching; the battle id they are paired into.</summary>
        public string Pair()
        {
            // Pairing takes three calls: Opponent waits, Player then succeeds, and Opponent asking
            // again with needInit 0 gets SUCCEEDED_OWNER together with the node URL and the battle
            // id.
            Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_WAITING, DoMatching(Opponent, 1).matchingState);
            Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED, DoMatching(Player, 1).matchingState);
            DoMatchingDetail owner = DoMatching(Opponent, 0);
            Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_SUCCEEDED_OWNER, owner.matchingState);
            // Stores the node server URL so the battle connection that follows uses it.
            CustomPreference.SetNodeServerURL(owner.nodeServerUrl);
            return owner.battleId;
        }
    }
}
