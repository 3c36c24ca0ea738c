/*
 * Declares the shared base for battle recorders. It turns cards into short index names, writes
 * chosen targets into an operation's JSON, and writes a whole JSON record to disk, creating the
 * directory first. The long list of abstract Record methods is the full set of events a battle
 * reports, and each subclass chooses which ones it keeps. Subclasses collect operations and skill
 * targets in the protected lists and build the file in WriteJsonData.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// Writes what happens in a battle to a record file as it happens, so that a battle cut off
    /// can be rebuilt: the setup (sides, decks, seed, field) and every operation. Each kind of
    /// battle keeps what it needs; the file is written whole after each record.
    /// </summary>
    public abstract class OperationRecorderBase
    {
        /// <summary>Where the record files live.</summary>
        public static string RecordDirectoryPath
        {
            // Ends in a slash, so a file name can be appended straight onto it.
            get { return Application.persistentDataPath + "/record/"; }
        }

        /// <summary>Key of the targets an operation chose.</summary>
        public const string TARGETS_KEY = "targets";

        /// <summary>
        /// The record file written by default; the two lists hold the ordered operations and the
        /// skill-target names that subclasses collect.
        /// </summary>
        protected readonly string _filePath;
        protected readonly List<JsonData> _operationJsonDataList = new List<JsonData>();
        protected readonly List<string> _skillTargetList = new List<string>();

        protected OperationRecorderBase(string filePath)
        {
            _filePath = filePath;
        }

        /// <summary>A card as records name it: "p" or "e" for its side, then its index.</summary>
        public static string CardToIndexName(BattleCardBase card)
        {
            // Side letter followed by the card's Index with no separator: a player card with Index
            // 3 gives "p3", an enemy card with Index 12 gives "e12".
            return (card.IsPlayer ? "p" : "e") + card.Index;
        }

        /// <summary>The targets an operation chose, by index name, under "targets".</summary>
        protected void WriteSkillTargetInfoToJson(IEnumerable<BattleCardBase> selectedCards, JsonData operationJsonData)
        {
            // A null selection adds nothing to the operation.
            if (selectedCards == null)
            {
                return;
            }
            JsonData targets = new JsonData();
            targets.SetJsonType(JsonType.Array);
            foreach (BattleCardBase card in selectedCards)
            {
                // Null entries are skipped rather than written.
                if (card != null)
                {
                    targets.Add(CardToIndexName(card));
                }
            }
            // The key is set only when at least one card was named, so an empty or all-null
            // selection leaves no "targets" key at all instead of an empty array.
            if (targets.Count > 0)
            {
                operationJsonData[TARGETS_KEY] = targets;
            }
        }

        /// <summary>Builds the record in the file's format and writes it.</summary>
        protected abstract void WriteJsonData();

        /// <summary>Writes the record to the file (or to the given one), making the directory first.</summary>
        protected virtual void WriteJsonDataToFile(JsonData jsonData, string overrideFilePath = "")
        {
            // An empty or omitted override falls back to the recorder's own path.
            string path = string.IsNullOrEmpty(overrideFilePath) ? _filePath : overrideFilePath;
            string directory = Path.GetDirectoryName(path);
            // GetDirectoryName gives an empty result for a bare file name, and then no directory
            // is made; CreateDirectory does nothing when the directory already exists.
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // WriteAllText replaces the file, so each write holds the full record and never an
            // append.
            File.WriteAllText(path, jsonData.ToJson());
        }

        public abstract void RecordBattleType(DataMgr.BattleType battleType);
        public abstract void RecordRandomSeed(int randomSeed);
        public abstract void RecordBackGroundId(int backGroundId);
        public abstract void RecordBgmId(string bgmId);
        public abstract void RecordClass(string playerName, int clanType);
        public abstract void RecordSleeve(string playerName, long sleeveId);
        public abstract void RecordEmote(string playerName, string emoteId);
        public abstract void RecordChara(string playerName, int charaId);
        public abstract void RecordDeck(string playerName, char indexHeadChar, IEnumerable<int> cardIds);
        public abstract void RecordEnemyAIDifficulty(int difficulty);
        public abstract void RecordEnemyAILogicLevel(int level);
        public abstract void RecordEnemyAIMaxLife(int life);
        public abstract void RecordEnemyAIDeckId(int deckId);
        public abstract void RecordEnemyAIStyleId(int styleId);
        public abstract void RecordEnemyAIEmoteId(int emoteId);
        public abstract void RecordEnemyAIUseInnerEmote(bool useInnerEmote);
        public abstract void RecordStartTurnIsPlayer(bool startTurnIsPlayer);
        public abstract void RecordPracticeDifficultyDegreeId(int degreeId);
        public abstract void RecordIsPreBuildDeck(bool isPreBuildDeck);
        public abstract void RecordIsTrialDeck(bool isTrialDeck);
        public abstract void RecordIsLimitedStory(bool isLimitedStory);
        public abstract void RecordStoryCharaId(int storyCharaId);
        public abstract void RecordQuestStageId(int id);
        public abstract void RecordQuestEnemyAiId(int id);
        public abstract void RecordQuestEnemyEmblemId(int id);
        public abstract void RecordQuestEnemyDegreeId(int id);
        public abstract void RecordQuestEnemyNtHonourId(int id);
        public abstract void RecordQuestEnemyEmotionOverride(int id);
        public abstract void RecordQuestPlayerEmotionOverride(int id);
        public abstract void RecordQuestIsExtra(bool isExtra);
        public abstract void RecordQuestIsMockBattle(bool isMockBattle);
        public abstract void RecordQuestExtraDeckScheduleId(int id);
        public abstract void RecordQuestMissionNecessaryInformation(BattleManagerBase.MissionNecessaryInformation missionNecessaryInformation);
        public abstract void RecordScenarioInformation();
        public abstract void RecordMulliganStart();
        public abstract void RecordPractice3DFieldId(int id);
        public abstract void RecordPlayerMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards);
        public abstract void RecordEnemyMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards);
        public abstract void RecordPlay(BattleCardBase card, BattleCardBase originalCard, IEnumerable<BattleCardBase> selectedCards);
        /// <summary>
        /// Of all the record methods, only the attack record returns an effect, which the caller
        /// can wait on.
        /// </summary>
        public abstract VfxBase RecordAttack(BattleCardBase attackCard, BattleCardBase targetCard);
        public abstract void RecordEvolve(BattleCardBase originalCard, BattleCardBase card, IEnumerable<BattleCardBase> selectedCards);
        public abstract void RecordCompleteFusion(BattleCardBase fusionCard, IEnumerable<BattleCardBase> ingredientCards);
        public abstract void RecordStartFusion(BattleCardBase fusionCard);
        public abstract void RecordCancelFusion();
        public abstract void RecordStartSelect(BattleCardBase card, bool isEvolve);
        public abstract void RecordSelect(BattleCardBase card, bool isEvolve);
        public abstract void RecordCompleteSelect(BattleCardBase card, bool isEvolve);
        public abstract void RecordCancelSelect(bool isEvolve);
        public abstract void RecordStartChoice(BattleCardBase card, bool isEvolve);
        public abstract void RecordCompleteChoice(BattleCardBase card, bool isEvolve, List<BattleCardBase> chosenCardList);
        public abstract void RecordCancelChoice(bool isEvolve);
        public abstract void RecordTurnStart();
        public abstract void RecordTurnEnd();
        public abstract void RecordSkillTargets(IEnumerable<BattleCardBase> targetCards);
    }
}
