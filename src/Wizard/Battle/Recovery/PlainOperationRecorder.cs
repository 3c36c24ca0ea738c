/*
 * Keeps the record of a battle against the computer as one JSON tree and rewrites the file after
 * every change. Setup values go into _setupJsonData, either at the top level or under the "player"
 * or "enemy" object. Operations are appended to the base list as objects tagged with "ope", and
 * skill targets gather in their own flat list. WriteJsonData wraps all of this in a header with
 * the battle type and times. The constructor writes once, so a file exists before anything is
 * recorded.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// The record of a battle against the computer on this device: the whole setup ("setup"),
    /// both sides' operations ("operations", each named by "ope") and the skill targets chosen.
    /// It is the format RecoveryOperationInfo reads back.
    /// </summary>
    public class PlainOperationRecorder : OperationRecorderBase
    {
        /// <summary>
        /// The setup tree written under "setup"; the battle type and the turn start time live in
        /// fields instead, because they go into the header.
        /// </summary>
        private readonly JsonData _setupJsonData = new JsonData();
        private DataMgr.BattleType _battleType;
        private long _turnStartTime;

        public PlainOperationRecorder(string filePath) : base(filePath)
        {
            // The two side objects are created up front because SetSide indexes straight into
            // them, so playerName must be "player" or "enemy".
            _setupJsonData["player"] = new JsonData();
            _setupJsonData["player"].SetJsonType(JsonType.Object);
            _setupJsonData["enemy"] = new JsonData();
            _setupJsonData["enemy"].SetJsonType(JsonType.Object);
            // Writes the empty record at once, unless the failed-recovery flag blocks the write.
            WriteJsonData();
        }

        private static long NowUnixSeconds()
        {
            // Whole seconds since the Unix epoch, in UTC.
            return new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Every single setup change is followed by a full rewrite of the file.
        /// </summary>
        private void SetSetup(string key, JsonData value)
        {
            _setupJsonData[key] = value;
            WriteJsonData();
        }

        private void SetSide(string playerName, string key, JsonData value)
        {
            _setupJsonData[playerName][key] = value;
            WriteJsonData();
        }

        /// <summary>
        /// With a null card the operation holds only "ope", as for turn_end; otherwise it also
        /// holds the card's index name and id, plus "targets" when any were chosen.
        /// </summary>
        private void AddOperation(string ope, BattleCardBase card, IEnumerable<BattleCardBase> targets = null)
        {
            JsonData operation = new JsonData();
            operation["ope"] = ope;
            if (card != null)
            {
                operation["index"] = CardToIndexName(card);
                operation["id"] = card.CardId;
            }
            WriteSkillTargetInfoToJson(targets, operation);
            _operationJsonDataList.Add(operation);
            WriteJsonData();
        }

        private static JsonData CardNameArray(IEnumerable<string> names)
        {
            JsonData array = new JsonData();
            // Typed as an array up front, so an empty sequence still serializes as an empty array.
            array.SetJsonType(JsonType.Array);
            foreach (string name in names)
            {
                array.Add(name);
            }
            return array;
        }

        private static IEnumerable<string> IndexNames(IEnumerable<BattleCardBase> cards)
        {
            foreach (BattleCardBase card in cards)
            {
                yield return CardToIndexName(card);
            }
        }

        private static IEnumerable<string> IndexNames(char head, IEnumerable<int> indexes)
        {
            foreach (int index in indexes)
            {
                // Builds names from a fixed side letter and plain numbers: head 'p' with 1 and 2
                // gives "p1" and "p2".
                yield return head.ToString() + index;
            }
        }

        public override void RecordBattleType(DataMgr.BattleType battleType)
        {
            // Kept in a field for the header rather than in setup. It must be recorded before
            // RecordScenarioInformation, which reads it.
            _battleType = battleType;
            WriteJsonData();
        }

        public override void RecordRandomSeed(int randomSeed) { SetSetup("random_seed", randomSeed); }
        public override void RecordBackGroundId(int backGroundId) { SetSetup("background_id", backGroundId); }
        public override void RecordBgmId(string bgmId) { SetSetup("bgm_id", bgmId); }
        public override void RecordClass(string playerName, int clanType) { SetSide(playerName, "clan_type", clanType); }
        public override void RecordSleeve(string playerName, long sleeveId) { SetSide(playerName, "sleeve_id", sleeveId); }
        /// <summary>
        /// A null emote id is stored as an empty string.
        /// </summary>
        public override void RecordEmote(string playerName, string emoteId) { SetSide(playerName, "emote_id", emoteId ?? ""); }
        public override void RecordChara(string playerName, int charaId) { SetSide(playerName, "chara_id", charaId); }

        public override void RecordDeck(string playerName, char indexHeadChar, IEnumerable<int> cardIds)
        {
            JsonData deck = new JsonData();
            deck.SetJsonType(JsonType.Array);
            // Deck positions are numbered from 1. For example, 'p' with ids [10, 20] records
            // {"index":"p1","id":10} and {"index":"p2","id":20}, the same names IndexNames builds
            // for the mulligan.
            int cardIndex = 1;
            foreach (int id in cardIds)
            {
                JsonData card = new JsonData();
                card["index"] = indexHeadChar.ToString() + cardIndex;
                card["id"] = id;
                deck.Add(card);
                cardIndex++;
            }
            SetSide(playerName, "deck", deck);
        }

        /// <summary>
        /// The computer's settings always go under the "enemy" object.
        /// </summary>
        public override void RecordEnemyAIDifficulty(int difficulty) { SetSide("enemy", "ai_difficulty", difficulty); }
        public override void RecordEnemyAILogicLevel(int level) { SetSide("enemy", "ai_logic_level", level); }
        public override void RecordEnemyAIMaxLife(int life) { SetSide("enemy", "ai_max_life", life); }
        public override void RecordEnemyAIDeckId(int deckId) { SetSide("enemy", "ai_deck_id", deckId); }
        public override void RecordEnemyAIStyleId(int styleId) { SetSide("enemy", "ai_style_id", styleId); }
        public override void RecordEnemyAIEmoteId(int emoteId) { SetSide("enemy", "ai_emote_id", emoteId); }
        public override void RecordEnemyAIUseInnerEmote(bool useInnerEmote) { SetSide("enemy", "ai_use_inner_emote", useInnerEmote); }

        public override void RecordStartTurnIsPlayer(bool startTurnIsPlayer)
        {
            // Set directly so that the following SetSetup writes the start time and who went first
            // in one write.
            _setupJsonData["opening_start_time"] = NowUnixSeconds();
            SetSetup("player_start_turn", startTurnIsPlayer);
        }

        public override void RecordPracticeDifficultyDegreeId(int degreeId) { SetSetup("practice_difficulty_degree_id", degreeId); }
        public override void RecordIsPreBuildDeck(bool isPreBuildDeck) { SetSetup("is_prebuild_deck", isPreBuildDeck); }
        public override void RecordIsTrialDeck(bool isTrialDeck) { SetSetup("is_trial_deck", isTrialDeck); }
        public override void RecordIsLimitedStory(bool isLimitedStory) { SetSetup("is_limited_story", isLimitedStory); }
        public override void RecordStoryCharaId(int storyCharaId) { SetSetup("story_chara_id", storyCharaId); }
        public override void RecordQuestStageId(int id) { SetSetup("quest_stage_id", id); }
        public override void RecordQuestEnemyAiId(int id) { SetSetup("quest_enemy_ai_id", id); }
        public override void RecordQuestEnemyEmblemId(int id) { SetSetup("quest_enemy_emblem_id", id); }
        public override void RecordQuestEnemyDegreeId(int id) { SetSetup("quest_enemy_degree_id", id); }
        public override void RecordQuestEnemyNtHonourId(int id) { SetSetup("quest_enemy_honour_id", id); }
        public override void RecordQuestEnemyEmotionOverride(int id) { SetSetup("quest_enemy_emotion_override", id); }
        public override void RecordQuestPlayerEmotionOverride(int id) { SetSetup("quest_player_emotion_override", id); }
        public override void RecordQuestIsExtra(bool isExtra) { SetSetup("quest_is_extra", isExtra); }
        public override void RecordQuestIsMockBattle(bool isMockBattle) { SetSetup("quest_is_mock_battle", isMockBattle); }
        public override void RecordQuestExtraDeckScheduleId(int id) { SetSetup("quest_extra_deck_schedule_id", id); }

        public override void RecordQuestMissionNecessaryInformation(BattleManagerBase.MissionNecessaryInformation missionNecessaryInformation)
        {
            JsonData information = new JsonData();
            information.SetJsonType(JsonType.Object);
            // Copies each name and count from the mission's target dictionary into a JSON object.
            foreach (KeyValuePair<string, int> item in missionNecessaryInformation.GetOriginalTargetDictionary())
            {
                information[item.Key] = item.Value;
            }
            SetSetup("quest_mission_necessary_information", information);
        }

        /// <summary>Where the story stood, for a story battle only.</summary>
        public override void RecordScenarioInformation()
        {
            // Outside story battles this records nothing and does not write.
            if (!DataMgr.IsStoryBattleType(_battleType))
            {
                return;
            }
            // Reads the story selection from static fields. Only the final SetSetup writes the
            // file, so all seven values land together.
            _setupJsonData["scenario_current_chapter_number"] = AreaSelectUI._selectChapter;
            _setupJsonData["scenario_next_chapter_number"] = AreaSelectUI._nextChapter;
            _setupJsonData["scenario_number_of_unlocked_chapters"] = AreaSelectUI._currentNumberOfUnlockedChapters;
            _setupJsonData["scenario_deck_class_id"] = AreaSelectUI._selectClassDeckId;
            _setupJsonData["scenario_deck_is_pre_build"] = Data.StoryInfo.IsPreBuildDeck;
            _setupJsonData["is_trial_deck"] = Data.StoryInfo.IsTrialDeck;
            SetSetup("scenario_deck_deck_no", AreaSelectUI._selectStoryDeckId);
        }

        public override void RecordMulliganStart() { SetSetup("start_mulligan_time", NowUnixSeconds()); }
        public override void RecordPractice3DFieldId(int id) { SetSetup("practice_3d_field_id", id); }

        public override void RecordPlayerMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards)
        {
            // The abandoned cards take their side letter from each card, while the kept ones are
            // built from plain indexes with 'p'. Both arrays go out in one write.
            _setupJsonData["player_mulligan_abandon"] = CardNameArray(IndexNames(replaceCards));
            SetSetup("player_mulligan_complete", CardNameArray(IndexNames('p', completeCards)));
        }

        public override void RecordEnemyMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards)
        {
            _setupJsonData["enemy_mulligan_abandon"] = CardNameArray(IndexNames(replaceCards));
            SetSetup("enemy_mulligan_complete", CardNameArray(IndexNames('e', completeCards)));
        }

        public override void RecordPlay(BattleCardBase card, BattleCardBase originalCard, IEnumerable<BattleCardBase> selectedCards) { AddOperation("play", card, selectedCards); }

        public override VfxBase RecordAttack(BattleCardBase attackCard, BattleCardBase targetCard)
        {
            JsonData operation = new JsonData();
            operation["ope"] = "attack";
            operation["index"] = CardToIndexName(attackCard);
            operation["target"] = CardToIndexName(targetCard);
            _operationJsonDataList.Add(operation);
            WriteJsonData();
            return NullVfx.GetInstance();
        }

        public override void RecordEvolve(BattleCardBase originalCard, BattleCardBase card, IEnumerable<BattleCardBase> selectedCards) { AddOperation("evolve", card, selectedCards); }
        public override void RecordCompleteFusion(BattleCardBase fusionCard, IEnumerable<BattleCardBase> ingredientCards) { AddOperation("comp_fusion", fusionCard, ingredientCards); }

        // The choosing steps are not replayed: a play or evolution is recorded with its targets once chosen.
        public override void RecordStartFusion(BattleCardBase fusionCard) { }
        public override void RecordCancelFusion() { }
        public override void RecordStartSelect(BattleCardBase card, bool isEvolve) { }
        public override void RecordSelect(BattleCardBase card, bool isEvolve) { }
        public override void RecordCompleteSelect(BattleCardBase card, bool isEvolve) { }
        public override void RecordCancelSelect(bool isEvolve) { }
        public override void RecordStartChoice(BattleCardBase card, bool isEvolve) { }
        public override void RecordCompleteChoice(BattleCardBase card, bool isEvolve, List<BattleCardBase> chosenCardList) { }
        public override void RecordCancelChoice(bool isEvolve) { }

        public override void RecordTurnStart()
        {
            // Updates only the header's time; a turn start adds no operation.
            _turnStartTime = NowUnixSeconds();
            WriteJsonData();
        }

        /// <summary>
        /// The end of a turn is an operation with no card.
        /// </summary>
        public override void RecordTurnEnd() { AddOperation("turn_end", null); }

        public override void RecordSkillTargets(IEnumerable<BattleCardBase> targetCards)
        {
            // Targets from every call are appended to one flat list for the whole battle, in call
            // order.
            _skillTargetList.AddRange(IndexNames(targetCards));
            WriteJsonData();
        }

        protected override void WriteJsonData()
        {
            // While the failed-recovery flag is set, nothing reaches the file, but the in-memory
            // record keeps growing and is written in full once the flag clears.
            if (RecoveryManagerBase.failedRecoveryFlag)
            {
                return;
            }
            // The header is rebuilt from scratch on each write. record_time is in local DateTime
            // ticks, while the other times are Unix seconds.
            JsonData head = new JsonData();
            head["version"] = 0;
            head["battle_type"] = (int)_battleType;
            head["record_time"] = DateTime.Now.Ticks;
            head["turn_start_time"] = _turnStartTime;
            head["setup"] = _setupJsonData;
            head["operations"] = new JsonData();
            head["operations"].SetJsonType(JsonType.Array);
            foreach (JsonData operation in _operationJsonDataList)
            {
                head["operations"].Add(operation);
            }
            // "skill_targets" appears only after at least one target has been recorded.
            if (_skillTargetList.Count > 0)
            {
                head["skill_targets"] = CardNameArray(_skillTargetList);
            }
            WriteJsonDataToFile(head);
        }
    }
}
