using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Wizard;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;

namespace Wizard.Tests.Battle
{
    /// <summary>
    /// A battle against the computer on the project's own engine, without its scene: the cards
    /// come from a card master made of the rows given, and effects run to their end at once.
    /// </summary>
    internal sealed class BattleTestHelper
    {
        public const int FILLER_ID = 900;

        private readonly Dictionary<int, string> _rows = new Dictionary<int, string>();

        public SingleBattleMgr Mgr { get; private set; }
        public BattlePlayerBase Player { get { return Mgr.BattlePlayer; } }
        public BattlePlayerBase Enemy { get { return Mgr.BattleEnemy; } }

        public BattleTestHelper()
        {
            if (UIManager.GetInstance() == null)
            {
                // the screens' manager (another test may have cleared the objects of the frames)
                new GameObject("UIManager").AddComponent<UIManager>();
            }
            GameMgr.CreateIns();
            if (GameMgr.GetIns().GetDataMgr() == null)
            {
                var root = new GameObject("GameMgr");
                if (Cute.Toolbox.AudioManager == null)
                {
                    // the sound manager with a source in each of its pools
                    Cute.Toolbox.AudioManager = root.AddComponent<Cute.AudioManager>();
                    foreach (string pool in new[] { "_bgmParent", "_seParent", "_voiceParent" })
                    {
                        GameObject parent = PrefabBuilder.Child(root, pool);
                        PrefabBuilder.Child<CriAtomSource>(parent, pool + "0");
                        PrefabBuilder.Set(Cute.Toolbox.AudioManager, pool, parent);
                    }
                }
                if (Cute.Toolbox.MovieManager == null)
                {
                    Cute.Toolbox.MovieManager = root.AddComponent<Cute.MovieManager>();
                }
                GameMgr.GetIns().CreateMgrIns(root);
            }
            if (Cute.Toolbox.ResourcesManager == null)
            {
                // the screens' atlases load through it when a view changes
                var resources = new GameObject("Resources");
                Cute.Toolbox.AssetManager = resources.AddComponent<Cute.AssetManager>();
                Cute.Toolbox.ResourcesManager = resources.AddComponent<Cute.ResourcesManager>();
            }
            if (Wizard.Data.Master == null)
            {
                // a master without tables: no characters, no computer player files
                Wizard.Data.Master = new Wizard.Master();
            }
            Card(FILLER_ID, "filler", 1, 1, 1, 1);
        }

        /// <summary>A card of the master: kind 1 follower, 2 amulet, 4 spell; skills as the card data writes them.</summary>
        public BattleTestHelper Card(int id, string name, int charType, int cost, int atk, int life, string skill = "", string condition = "", string target = "", string option = "", string preprocess = "")
        {
            var row = new JsonData();
            row["card_id"] = id;
            row["card_name"] = name;
            row["clan"] = 0;
            row["char_type"] = charType;
            row["cost"] = cost;
            row["atk"] = atk;
            row["life"] = life;
            row["evo_atk"] = atk + 2;
            row["evo_life"] = life + 2;
            row["rarity"] = 1;
            row["skill"] = skill;
            row["skill_condition"] = condition;
            row["skill_target"] = target;
            row["skill_option"] = option;
            row["skill_preprocess"] = preprocess;
            _rows[id] = row.ToJson();
            return this;
        }

        /// <summary>The card master of the rows given, and a practice battle's decks in the data (filler when none).</summary>
        public BattleTestHelper Prepare(IEnumerable<int> playerDeck = null, IEnumerable<int> enemyDeck = null)
        {
            var master = JsonMapper.ToObject("{\"card_list\":[" + string.Join(",", _rows.Values) + "]}");
            CardMaster.SetInstance(CardMaster.CardMasterId.Default, new CardMaster(master));
            var dataMgr = GameMgr.GetIns().GetDataMgr();
            dataMgr.m_BattleType = DataMgr.BattleType.Practice;
            dataMgr.SetCurrentDeckData((playerDeck ?? Enumerable.Repeat(FILLER_ID, 10)).ToList());
            dataMgr.SetCurrentEnemyDeckData((enemyDeck ?? Enumerable.Repeat(FILLER_ID, 10)).ToList());
            return this;
        }

        /// <summary>Both leaders of a character the master names, as a battle in the battle view shows them (its log, their pictures).</summary>
        public BattleTestHelper Leaders()
        {
            var dataMgr = GameMgr.GetIns().GetDataMgr();
            if (dataMgr.GetCharaPrmByCharaId(1) == null)
            {
                Wizard.Data.SystemText = Wizard.Data.SystemText ?? new SystemText();
                Wizard.Data.Master.StartLoadClassCharaText("class_chara_text");
                Wizard.Data.Master.ClassCharacterList.Add(new ClassCharacterMasterData(new[] { "1", "1", "1", "Leader", "1", "1", "0", "0", "1", "0" }));
            }
            dataMgr.SetPlayerCharaId(1);
            dataMgr.SetEnemyCharaId(1);
            return this;
        }

        /// <summary>Makes the battle: both decks of the cards given (filler when none), the player first.</summary>
        public BattleTestHelper Start(IEnumerable<int> playerDeck = null, IEnumerable<int> enemyDeck = null, bool isPlayerFirst = true)
        {
            Prepare(playerDeck, enemyDeck);
            Wizard.Battle.UI.BattleLogManager.GetInstance().Clear();
            Mgr = new SingleBattleMgr(new StandardBattleMgrContentsCreator(new Wizard.Battle.Recovery.NullRecoveryRecordManager()));
            Run(Mgr.SetupBattlePlayers());
            Mgr.DecideFirst(isPlayerFirst);
            return this;
        }

        /// <summary>Plays the effect and everything the battle queued, to their end.</summary>
        public void Run(VfxBase vfx = null)
        {
            if (vfx != null)
            {
                Mgr.VfxMgr.RegisterSequentialVfx(vfx);
            }
            for (int i = 0; i < 10000 && !Mgr.VfxMgr.IsEnd; i++)
            {
                Mgr.VfxMgr.Update(1f);
            }
        }

        /// <summary>A new card of the id for a side, in its hand.</summary>
        public BattleCardBase InHand(int id, bool isPlayer = true)
        {
            var card = Mgr.CreateBattleCardWithGameObject(new BattleManagerBase.CardCreateInfo(id, isPlayer), new BattleManagerBase.IndexInfo(-1)).Value;
            Mgr.GetBattlePlayer(isPlayer).MoveToHand(new List<BattleCardBase> { card });
            return card;
        }

        /// <summary>A new card of the id for a side, on its field.</summary>
        public BattleCardBase InPlay(int id, bool isPlayer = true)
        {
            var card = Mgr.CreateBattleCardWithGameObject(new BattleManagerBase.CardCreateInfo(id, isPlayer), new BattleManagerBase.IndexInfo(-1)).Value;
            Mgr.GetBattlePlayer(isPlayer).AddInPlay(card, false);
            Run();
            return card;
        }

        /// <summary>The side's turn starts with the play points given.</summary>
        public void StartTurn(bool isPlayer, int pp)
        {
            var side = Mgr.GetBattlePlayer(isPlayer);
            Run(Mgr.TurnStart(side));
            Run(side.SetPpTotal(pp, true));
        }
    }
}

