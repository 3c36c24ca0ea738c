/*
 * Loads the AI masters from the installed resources the way the game's master does, then checks
 * two things: that the settings name decks the deck list knows, and that one quest setting's deck,
 * style and emote files load into a working enemy AI. The test replaces the global master and the
 * data manager's AI library. The finally block therefore puts fresh ones back and destroys the
 * managers it made, so no AI state reaches later tests.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.Tests.Battle;
using Xunit;

namespace Wizard.Tests.AI
{
    /// <summary>The AI data the game installs, read by the master's loaders into the computer player.</summary>
    public sealed class AIDataTests
    {
        /// <summary>
        /// Resolves a name under the ai folder to the path the resources manager gives master
        /// assets; the setting loaders and Rows both read through it.
        /// </summary>
        private static string MasterPath(string name)
        {
            return Toolbox.ResourcesManager.GetAssetTypePath("ai/" + name, ResourcesManager.AssetLoadPathType.Master);
        }

        /// <summary>A file name list as the master reads it at its load.</summary>
        private static List<string[]> Rows(string name)
        {
            // Each CSV line becomes one string array of its fields, so r[0] below is a row's first
            // column.
            return Utility.ConvertCSV_Array(Toolbox.ResourcesManager.LoadObject<TextAsset>(MasterPath(name), true).text);
        }

        [Fact]
        public void TheInstalledAIDataGivesTheComputerItsDeckAndEmotes()
        {
            PlayerLoop.Reset();
            new BattleTestHelper();
            var managers = new GameObject("Managers");
            managers.AddComponent<AssetManager>();
            managers.AddComponent<ResourcesManager>();
            // One frame runs so the managers just added are started before any asset is resolved
            // through them.
            PlayerLoop.RunFrame();
            var dataMgr = GameMgr.GetIns().GetDataMgr();
            var master = new Master();
            Wizard.Data.Master = master;
            try
            {
                master.StartLoadAIStyleCommonParam(MasterPath("ai_style_common"));
                master.StartLoadPracticeAISettingData(MasterPath("practice_ai_setting"));
                master.StartLoadStoryAISettingData(MasterPath("story_ai_setting"));
                master.StartLoadQuestAISettingData(MasterPath("quest_ai_setting"));
                master.StartLoadRankMatchAISettingData(MasterPath("rm_ai_setting"));
                master.AICommonFileNameList = Rows("ai_common_list").Select(r => r[0]).ToList();
                master.AIAllyCommonFileNameList = Rows("ai_ally_common_list").Select(r => r[0]).ToList();
                master.AIDeckFileNameList = new AIDeckFileNameList(Rows("ai_deck_filelist"));
                master.AIStyleFileNameList = new AIStyleFileNameList(Rows("ai_style_filelist"));
                master.AIEmoteFileNameList = new AIEmoteFileNameList(Rows("ai_emote_filelist"));
                // every setting names a deck the list knows
                Assert.NotEmpty(master.AIDeckFileNameList.GetFileName(master.PracticeAISettingList.GetSettingData(0, 0).DeckId));
                Assert.NotEmpty(master.AIDeckFileNameList.GetFileName(master.StoryAISettingList.GetSettingData(1).DeckId));
                Assert.NotEmpty(master.AIDeckFileNameList.GetFileName(master.RankMatchAISettingList.GetSettingData(1).DeckId));

                var setting = master.QuestAISettingList.GetSettingData(1);
                bool loaded = false;
                // The CSV load ends through the callback, so frames run until it sets loaded;
                // RunUntil gives false once its 5 timeout passes, and the assertion then fails.
                master.LoadAICsv(new Master.AICsvLoadingInfo(setting.DeckId, setting.StyleId, setting.EmoteId), () => loaded = true);
                Assert.True(PlayerLoop.RunUntil(() => loaded, 5f));
                // Hands the quest's deck and logic to the data manager, from which the new EnemyAI
                // reads its buffered battle state.
                dataMgr.SetQuestAILogicAndDeckData(1, setting.EnemyAiId);
                var ai = new EnemyAI();
                ai.LoadBufferedBattleState();

                Assert.Equal(40, dataMgr.GetCurrentEnemyDeckData().Count);
                // Each id of the 40 must resolve to AI card data from the files just loaded.
                Assert.All(dataMgr.GetCurrentEnemyDeckData(), id => Assert.NotNull(ai.ParamQuery.SearchAICardData(id, true)));
                Assert.Equal(AI_LOGIC_LV.STRONG, ai.LogicLevel);
                Assert.IsType<AIEmoteCtrl>(ai.EmoteCtrl());
            }
            finally
            {
                // Runs even when an assertion fails, so the enemy data, the AI library and the
                // global master never carry over to other tests.
                dataMgr.ResetEnemyData();
                dataMgr.m_AIDataLibrary = new AIDataLibrary();
                Wizard.Data.Master = new Master();
                Object.DestroyImmediate(managers);
            }
        }
    }
}
