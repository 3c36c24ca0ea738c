using System.Collections.Generic;
using Cute;
using LitJson;
using UnityEngine;

namespace Wizard.Tests
{
    /// <summary>
    /// The game's managers as the boot makes them, with a new data manager, and the card master
    /// the tests give.
    /// </summary>
    internal static class TestGame
    {
        public static DataMgr DataMgr
        {
            get { return GameMgr.GetIns().GetDataMgr(); }
        }

        /// <summary>Sets the game up; keepObjects keeps what the test has already made (a server session).</summary>
        public static void Start(bool keepObjects = false)
        {
            if (!keepObjects)
            {
                PlayerLoop.Reset();
            }
            Wizard.Data.Initialize();
            Managers();
        }

        /// <summary>The managers alone, over the data as it is (a signed-in session's).</summary>
        public static void Managers()
        {
            // The master tables and texts come with the game's resources, which these runs have
            // not: the card sets are named by their ids, the texts by their keys.
            Wizard.Data.SystemText = new SystemText();
            typeof(Master).GetProperty("CardSetNameMgr").SetValue(Wizard.Data.Master, new CardSetNameMgr());
            if (UIManager.GetInstance() == null)
            {
                new GameObject("UIManager").AddComponent<UIManager>();
            }
            GameMgr.CreateIns();
            GameObject root = new GameObject("GameMgr");
            if (Toolbox.AudioManager == null)
            {
                // the sound manager with a source in each of its pools
                Toolbox.AudioManager = root.AddComponent<AudioManager>();
                foreach (string pool in new[] { "_bgmParent", "_seParent", "_voiceParent" })
                {
                    GameObject parent = PrefabBuilder.Child(root, pool);
                    PrefabBuilder.Child<CriAtomSource>(parent, pool + "0");
                    PrefabBuilder.Set(Toolbox.AudioManager, pool, parent);
                }
            }
            if (Toolbox.DeviceManager == null)
            {
                Toolbox.DeviceManager = root.AddComponent<DeviceManager>();
            }
            if (Toolbox.MovieManager == null)
            {
                Toolbox.MovieManager = root.AddComponent<MovieManager>();
            }
            if (Toolbox.ResourcesManager == null)
            {
                // the screens' atlases and art load through it
                Toolbox.AssetManager = root.AddComponent<AssetManager>();
                Toolbox.ResourcesManager = root.AddComponent<ResourcesManager>();
            }
            if (Toolbox.SavedataManager == null)
            {
                root.AddComponent<SavedataManager>();
            }
            if (Tutorial.NtTutorialMgr.Instance == null)
            {
                // the tutorial's guide, as the game's scene holds it
                GameObject tutorial = new GameObject("NtTutorialMgr");
                tutorial.SetActive(false);
                PrefabBuilder.Fill(tutorial.AddComponent<Tutorial.NtTutorialMgr>());
                tutorial.SetActive(true);
            }
            GameMgr.GetIns().CreateMgrIns(root);
        }

        /// <summary>A row of the card master: the card's id, class, card set and any other columns.</summary>
        public static JsonData Card(int id, CardBasePrm.ClanType clan, int cardSetId, object columns = null)
        {
            JsonData row = new JsonData();
            row["card_id"] = id;
            row["card_name"] = "card" + id;
            row["clan"] = (int)clan;
            row["card_set_id"] = cardSetId;
            row["cost"] = 1;
            row["rarity"] = 1;
            if (columns != null)
            {
                JsonData more = JsonMapper.ToObject(JsonMapper.ToJson(columns));
                foreach (string key in more.Keys)
                {
                    row[key] = more[key];
                }
            }
            return row;
        }

        /// <summary>The default card master, of the rows.</summary>
        public static CardMaster CardMaster(IEnumerable<JsonData> rows)
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            foreach (JsonData row in rows)
            {
                list.Add(row);
            }
            JsonData master = new JsonData();
            master["card_list"] = list;
            Wizard.CardMaster cardMaster = new Wizard.CardMaster(master);
            Wizard.CardMaster.SetInstance(Wizard.CardMaster.CardMasterId.Default, cardMaster);
            return cardMaster;
        }
    }
}
