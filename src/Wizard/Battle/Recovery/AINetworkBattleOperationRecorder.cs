/*
 * Records the setup values and player operations of an AI network battle into a JSON recovery
 * file, and rewrites the whole file after every recorded change. The constructor either reloads
 * setup, battle type, operations and skill targets from an existing recovery file, or seeds empty
 * "player" and "enemy" setup objects, and then writes at once. Setup Record methods store keys in
 * _setupJsonData, some of them under the "player" or "enemy" sub-object. Operation methods append
 * tagged entries to the inherited _operationJsonDataList. WriteJsonData assembles a header with
 * the battle type and times, the setup, the operations, a snapshot of both sides' hand and in-play
 * cards, and any skill targets, then hands it to the base writer with an empty override path.
 */
using System;
using System.Linq;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery {
    /// <summary>
    /// 回復用AI対戦操作ファイルの記録を行う
    /// </summary>
    public class AINetworkBattleOperationRecorder : OperationRecorderBase {
        /// <summary>
        /// 対戦の種類
        /// </summary>
        protected DataMgr.BattleType _battleType;

        /// <summary>
        /// セットアップ用JSONデータ
        /// </summary>
        protected LitJson.JsonData _setupJsonData = new LitJson.JsonData();
        /// <summary>
        /// ターンの開始時間（UTC）
        /// </summary>
        protected long _turnStartTime;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AINetworkBattleOperationRecorder(string filePath) : base(filePath) {
            // When the manager reports an existing recovery file, the recorder resumes from that
            // file's contents. Later full rewrites then carry the earlier setup, operations and
            // skill targets forward instead of replacing them with an empty record.
            if (RecoveryRecordManagerBase.IsExistsAINetworkRecoveryFile()) {
                var jsonData = RecoveryOperationInfo.ReadRecoveryFile(filePath);
                _setupJsonData = jsonData["setup"];
                // The header stores the battle type as an integer, as WriteJsonData writes it, so
                // it is cast back to the enum here and kept in the field rather than in setup.
                _battleType = (DataMgr.BattleType)jsonData["battle_type"].ToInt();
                // The key is checked before indexing because a loaded file may lack the array.
                // Entries are added to the inherited list in file order, so operations recorded
                // later append after them.
                if (jsonData.Keys.Any(a => a == "operations")) {
                    foreach (LitJson.JsonData item in jsonData["operations"]) {
                        _operationJsonDataList.Add(item);
                    }
                }
                // WriteJsonData only writes "skill_targets" when the list is non-empty, so a file
                // saved with no targets has no such key, and this check is needed for it.
                if (jsonData.Keys.Any(a => a == "skill_targets")) {
                    foreach (LitJson.JsonData item in jsonData["skill_targets"]) {
                        // Entries are stored as plain strings, the same form RecordSkillTargets
                        // adds through GetName, so reloaded and new targets mix in one list.
                        _skillTargetList.Add((string)item);
                    }
                }
            } else {
                // A fresh record creates "player" and "enemy" as empty objects. RecordClass,
                // RecordDeck and the enemy AI methods index into these sub-objects directly, so
                // they depend on this step, or on a loaded setup that already holds both.
                _setupJsonData["player"] = new LitJson.JsonData();
                _setupJsonData["player"].SetJsonType(LitJson.JsonType.Object);
                _setupJsonData["enemy"] = new LitJson.JsonData();
                _setupJsonData["enemy"].SetJsonType(LitJson.JsonType.Object);
            }
            // Writing right away makes the file match the loaded or seeded state before any Record
            // call. WriteJsonData reads the battle manager's player and enemy, so those must exist
            // when the recorder is built.
            WriteJsonData();
        }

        /// <summary>
        /// マリガン開始記録
        /// </summary>
        public override void RecordMulliganStart() {
            // The tick count from DateTime.Now is wrapped in a DateTimeOffset with a zero offset,
            // and ToUnixTimeSeconds turns it into whole seconds, dropping any fraction of a
            // second.
            var unixTime = new DateTimeOffset(DateTime.Now.Ticks, new TimeSpan(0, 0, 0));
            // Stored inside setup, unlike the turn start time, which goes into the header.
            _setupJsonData["start_mulligan_time"] = unixTime.ToUnixTimeSeconds();
            WriteJsonData();
        }

        /// <summary>
        /// <see cref="DataMgr.Practice3DFieldId"/>記録
        /// </summary>
        public override void RecordPractice3DFieldId(int id) {
            // 処理無し
        }

        /// <summary>
        /// 対戦タイプ記録
        /// </summary>
        /// <param name="battleType">対戦タイプ</param>
        public override void RecordBattleType(DataMgr.BattleType battleType) {
            // The battle type is written to the header, not to setup. RecordScenarioInformation
            // reads this field, so RecordBattleType must come first for scenario data to be
            // recorded.
            _battleType = battleType;
            WriteJsonData();
        }

        /// <summary>
        /// ランダムシード記録
        /// </summary>
        /// <param name="randomSeed">ランダムシード</param>
        public override void RecordRandomSeed(int randomSeed) {
            // Like every setup Record method, this overwrites any earlier value under the same key
            // and then rewrites the whole file.
            _setupJsonData["random_seed"] = randomSeed;
            WriteJsonData();
        }

        /// <summary>
        /// バックグラウンドID記録
        /// </summary>
        public override void RecordBackGroundId(int backGroundId) {
            _setupJsonData["background_id"] = backGroundId;
            WriteJsonData();
        }

        /// <summary>
        /// BGM ID記録
        /// </summary>
        public override void RecordBgmId(string bgmId) {
            _setupJsonData["bgm_id"] = bgmId;
            WriteJsonData();
        }
        
        /// <summary>
        /// 対戦者のクラス情報記録
        /// </summary>
        /// <param name="playerName">対戦者名</param>
        /// <param name="clanType">クラス</param>
        /// <exception cref="KeyNotFoundException">playerNameが`player`か`enemy`以外の時</exception>
        public override void RecordClass(string playerName, int clanType) {
            // playerName is used directly as a setup key. The "player" and "enemy" sub-objects
            // exist from the constructor, and repeated calls replace "clan_type" for that side.
            _setupJsonData[playerName]["clan_type"] = clanType;
            WriteJsonData();
        }

        /// <summary>
        /// 対戦者のスリーブ情報記録
        /// </summary>
        /// <param name="playerName">対戦者名</param>
        /// <param name="sleeveId">スリーブマスターID</param>
        /// <exception cref="KeyNotFoundException">playerNameが`player`か`enemy`以外の時</exception>
        public override void RecordSleeve(string playerName, long sleeveId) {
            // Same per-side pattern as RecordClass: the value lands under the side's sub-object,
            // and a later call for the same side replaces it.
            _setupJsonData[playerName]["sleeve_id"] = sleeveId;
            WriteJsonData();
        }
        

        /// <summary>
        /// 対戦者のキャラ情報記録
        /// </summary>
        /// <param name="playerName">対戦者名</param>
        /// <param name="charaId">キャラクター識別ID</param>
        /// <exception cref="KeyNotFoundException">playerNameが`player`か`enemy`以外の時</exception>
        public override void RecordChara(string playerName, int charaId) {
            _setupJsonData[playerName]["chara_id"] = charaId;
            WriteJsonData();
        }
        
        /// <summary>
        /// 対戦者のエモート情報記録
        /// </summary>
        /// <param name="playerName">対戦者</param>
        /// <param name="emoteId">エモートマスタID</param>
        /// <exception cref="KeyNotFoundException">playerNameが`player`か`enemy`以外の時</exception>
        public override void RecordEmote(string playerName, string emoteId) {
            _setupJsonData[playerName]["emote_id"] = emoteId;
            WriteJsonData();
        }

        /// <summary>
        /// 対戦者の使用デッキ情報記録
        /// </summary>
        /// <param name="playerName">対戦者</param>
        /// <param name="indexHeadChar">カードインデックス名先頭文字</param>
        /// <param name="cardIds">カードID一覧</param>
        /// <exception cref="NullReferenceException"><paramref name="cardIds"/>がnullの場合</exception>
        /// <exception cref="KeyNotFoundException">playerNameが`player`か`enemy`以外の時</exception>
        public override void RecordDeck(string playerName, char indexHeadChar, System.Collections.Generic.IEnumerable<int> cardIds) {
            // Each call builds a new array and sets it as the side's "deck", so an earlier deck
            // for that side is replaced rather than extended.
            var jsonData = new LitJson.JsonData(); 
            _setupJsonData[playerName]["deck"] = jsonData;
            jsonData.SetJsonType(LitJson.JsonType.Array);
            // Index labels count from 1 in enumeration order, joined to the head character. For
            // example, head 'p' and three card ids give "p1", "p2" and "p3".
            int cardIndex = 1;
            foreach(var id in cardIds) {
                var cardParameterJsonData = new LitJson.JsonData();
                cardParameterJsonData.SetJsonType(LitJson.JsonType.Object);
                cardParameterJsonData["index"] = indexHeadChar.ToString() + cardIndex;
                cardParameterJsonData["id"] = id;
                // The card name is looked up in the battle card master by id, so each deck entry
                // stores index, id and name together.
                cardParameterJsonData["name"] = CardMaster.GetInstanceForBattle().GetCardParameterFromId(id).CardName;
                jsonData.Add(cardParameterJsonData);
                cardIndex += 1;
            }
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIの難易度記録
        /// </summary>
        public override void RecordEnemyAIDifficulty(int level) {
            // All enemy AI settings are written under the "enemy" sub-object, which has to exist
            // from the constructor or from the loaded setup.
            _setupJsonData["enemy"]["ai_difficulty"] = level;
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIのロジック記録
        /// </summary>
        public override void RecordEnemyAILogicLevel(int level) {
            _setupJsonData["enemy"]["ai_logic_level"] = level;
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIの最大ライフ記録
        /// </summary>
        public override void RecordEnemyAIMaxLife(int life) {
            _setupJsonData["enemy"]["ai_max_life"] = life;
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIのデッキ記録
        /// </summary>
        public override void RecordEnemyAIDeckId(int deckId) {
            _setupJsonData["enemy"]["ai_deck_id"] = deckId;
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIの型記録
        /// </summary>
        public override void RecordEnemyAIStyleId(int styleId) {
            _setupJsonData["enemy"]["ai_style_id"] = styleId;
            WriteJsonData();
        }

        /// <summary>
        /// 敵AIのエモート記録
        /// </summary>
        public override void RecordEnemyAIEmoteId(int emoteId) {
            _setupJsonData["enemy"]["ai_emote_id"] = emoteId;
            WriteJsonData();
        }
        
        /// <summary>
        /// 敵AIが内部定義値のエモートを使用するかの記録
        /// </summary>
        public override void RecordEnemyAIUseInnerEmote(bool useInnerEmote) {
            _setupJsonData["enemy"]["ai_use_inner_emote"] = useInnerEmote;
            WriteJsonData();
        }

        /// <summary>
        /// 行動開始プレイヤー記録（後攻ダメージ）記録
        /// </summary>
        /// <param name="startTurnIsPlayer">行動開始ターンがプレイヤーならばtrue</param>
        public override void RecordStartTurnIsPlayer(bool startTurnIsPlayer) {
            // Besides who acts first, this call stamps "opening_start_time" using the same
            // zero-offset Unix-seconds conversion as RecordMulliganStart.
            _setupJsonData["player_start_turn"] = startTurnIsPlayer;
            var unixTime = new DateTimeOffset(DateTime.Now.Ticks, new TimeSpan(0, 0, 0));
            _setupJsonData["opening_start_time"] = unixTime.ToUnixTimeSeconds();
            WriteJsonData();
        }

        /// <summary>
        /// PRACTICE難易度設定値記録
        /// </summary>
        /// <param name="degreeId">難易度設定値</param>
        public override void RecordPracticeDifficultyDegreeId(int degreeId) {
            // A plain top-level setup key. Calling it again overwrites the earlier degree id.
            _setupJsonData["practice_difficulty_degree_id"] = degreeId;
            WriteJsonData();
        }

        /// <summary>
        /// デッキは事前定義済みかの記録
        /// </summary>
        public override void RecordIsPreBuildDeck(bool isPreBuildDeck) {
            _setupJsonData["is_prebuild_deck"] = isPreBuildDeck;
            WriteJsonData();
        }

        /// <summary>
        /// デッキはストーリー試用デッキか
        /// </summary>
        public override void RecordIsTrialDeck(bool isTrialDeck) {
            _setupJsonData["is_trial_deck"] = isTrialDeck;
            WriteJsonData();
        }

        /// <summary>
        /// 限定ストーリーか
        /// </summary>
        public override void RecordIsLimitedStory(bool isLimitedStory) {
            _setupJsonData["is_limited_story"] = isLimitedStory;
            WriteJsonData();
        }

        /// <summary>
        /// ストーリーキャラクターマスタID記録
        /// </summary>
        public override void RecordStoryCharaId(int storyCharaId) {
            _setupJsonData["story_chara_id"] = storyCharaId;
            WriteJsonData();
        }

        /// <summary>
        /// クエストステージマスタID記録
        /// </summary>
        public override void RecordQuestStageId(int id) {
            _setupJsonData["quest_stage_id"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエストエネミーAIマスタID記録
        /// </summary>
        public override void RecordQuestEnemyAiId(int id) {
            _setupJsonData["quest_enemy_ai_id"] = id;
            WriteJsonData();
        }
        
        /// <summary>
        /// クエストエネミーエンブレムマスタID記録
        /// </summary>
        public override void RecordQuestEnemyEmblemId(int id) {
            _setupJsonData["quest_enemy_emblem_id"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエストエネミー難易度設定マスタID記録
        /// </summary>
        public override void RecordQuestEnemyDegreeId(int id) {
            _setupJsonData["quest_enemy_degree_id"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエストエネミー戦士の誇りマスタID記録
        /// </summary>
        public override void RecordQuestEnemyNtHonourId(int id) {
            _setupJsonData["quest_enemy_honour_id"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエスト敵エモーション取得セット上書き記録
        /// </summary>
        public override void RecordQuestEnemyEmotionOverride(int id) {
            _setupJsonData["quest_enemy_emotion_override"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエスト自分エモーション取得セット上書き記録
        /// </summary>
        public override void RecordQuestPlayerEmotionOverride(int id) {
            _setupJsonData["quest_player_emotion_override"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエストのエキストラ戦活性化の有無記録
        /// </summary>
        public override void RecordQuestIsExtra(bool isExtra) {
            _setupJsonData["quest_is_extra"] = isExtra;
            WriteJsonData();
        }

        /// <summary>
        /// クエストのミッションバトルの有無記録
        /// </summary>
        public override void RecordQuestIsMockBattle(bool isMockBattle) {
            _setupJsonData["quest_is_mock_battle"] = isMockBattle;
            WriteJsonData();
        }

        /// <summary>
        /// クエストのエキストラデッキスケジュールマスタID記録
        /// </summary>
        public override void RecordQuestExtraDeckScheduleId(int id) {
            _setupJsonData["quest_extra_deck_schedule_id"] = id;
            WriteJsonData();
        }

        /// <summary>
        /// クエストのネットワーク対戦に用いる情報記録
        /// </summary>
        public override void RecordQuestMissionNecessaryInformation(
            BattleManagerBase.MissionNecessaryInformation missionNecessaryInformation) {
            // A new object replaces any earlier mission information on each call, so keys from a
            // previous call do not survive.
            _setupJsonData["quest_mission_necessary_information"] = new LitJson.JsonData();
            _setupJsonData["quest_mission_necessary_information"].SetJsonType(LitJson.JsonType.Object);
            var items = missionNecessaryInformation.GetOriginalTargetDictionary();
            foreach (var item in items) {
                // Every pair from GetOriginalTargetDictionary is copied under its own key inside
                // the new object.
                _setupJsonData["quest_mission_necessary_information"][item.Key] = item.Value;
            }
            WriteJsonData();
        }

        /// <summary>
        /// ストーリー情報を記録
        /// </summary>
        public override void RecordScenarioInformation() {
            // ストーリーバトル以外では記録しない
            if (!DataMgr.IsStoryBattleType(_battleType)) {
                // Nothing is written for non-story battle types. The check uses whatever
                // _battleType holds, which is the enum's zero value if neither RecordBattleType
                // nor a loaded file has set it.
                return;
            }
            // 現在のチャプター情報の記録
            _setupJsonData["scenario_current_chapter_number"] = AreaSelectUI._selectChapter;
            // 次のチャプター情報の記録
            _setupJsonData["scenario_next_chapter_number"] = AreaSelectUI._nextChapter;
            // 現在解放されているチャプター数の記録
            _setupJsonData["scenario_number_of_unlocked_chapters"] = AreaSelectUI._currentNumberOfUnlockedChapters;
            // 現在ユーザーが使用しているクラスデッキIDの記録
            _setupJsonData["scenario_deck_class_id"] = AreaSelectUI._selectClassDeckId;

            // プリセットデッキかどうか
            _setupJsonData["scenario_deck_is_pre_build"] = Data.StoryInfo.IsPreBuildDeck;
            // 現在使用中のデッキ番号 : ストーリーコミュニケーション用デッキの場合RecomendLvがデッキ番号として入っているため、classIdを足して計算
            var deckNo = AreaSelectUI._selectStoryDeckId == 90 ? AreaSelectUI._selectStoryDeckId + AreaSelectUI._selectClassDeckId : AreaSelectUI._selectStoryDeckId;
            // Worked case: a story deck id of 90 with a class deck id of 3 stores 93. Any other
            // story deck id, such as 5, is stored unchanged.
            _setupJsonData["scenario_deck_deck_no"] = deckNo;
            WriteJsonData();
        }

        /// <summary>
        /// マリガンで操作記録
        /// </summary>
        public override void RecordPlayerMulliganReplaceCards(System.Collections.Generic.IEnumerable<BattleCardBase> replaceCards, System.Collections.Generic.IEnumerable<int> completeCards) {
            // Replaced cards are stored by GetName. The completion list below stores the given
            // integers as strings with a side prefix.
            var replaceCardsJsonData = new LitJson.JsonData();
            replaceCardsJsonData.SetJsonType(LitJson.JsonType.Array);
            foreach (var card in replaceCards) {
                replaceCardsJsonData.Add(card.GetName());
            }
            _setupJsonData["player_mulligan_abandon"] = replaceCardsJsonData;

            var completeCardsJsonData = new LitJson.JsonData();
            completeCardsJsonData.SetJsonType(LitJson.JsonType.Array);
            foreach (var complete in completeCards) {
                // Each integer gets a "p" prefix, so a value of 4 is stored as "p4". The enemy
                // variant uses "e".
                completeCardsJsonData.Add("p" + complete);
            }
            _setupJsonData["player_mulligan_complete"] = completeCardsJsonData;
            WriteJsonData();
        }

        /// <summary>
        /// マリガンで操作記録
        /// </summary>
        public override void RecordEnemyMulliganReplaceCards(
            System.Collections.Generic.IEnumerable<BattleCardBase> replaceCards,
            System.Collections.Generic.IEnumerable<int> completeCards) {
            // Mirrors the player mulligan method but writes the "enemy_mulligan_*" keys.
            var replaceCardsJsonData = new LitJson.JsonData();
            replaceCardsJsonData.SetJsonType(LitJson.JsonType.Array);
            foreach (var card in replaceCards) {
                replaceCardsJsonData.Add(card.GetName());
            }
            _setupJsonData["enemy_mulligan_abandon"] = replaceCardsJsonData;

            var completeCardsJsonData = new LitJson.JsonData();
            completeCardsJsonData.SetJsonType(LitJson.JsonType.Array);
            foreach (var complete in completeCards) {
                // Enemy completion entries are prefixed "e", so 4 becomes "e4".
                completeCardsJsonData.Add("e" + complete);
            }
            _setupJsonData["enemy_mulligan_complete"] = completeCardsJsonData;
            WriteJsonData();
        }

        /// <summary>
        /// プレイ操作記録
        /// </summary>
        /// <param name="card">カード</param>
        /// <param name="originalCard">対象カード（効果適用前のカード）</param>
        /// <param name="selectedCards">効果発動対象カード</param>
        public override void RecordPlay(BattleCardBase card, BattleCardBase originalCard, System.Collections.Generic.IEnumerable<BattleCardBase> selectedCards) {
            // Every operation is an object tagged by "ope" and appended to the list. WriteJsonData
            // writes the list in call order, so the file keeps the order in which operations were
            // recorded.
            var operationJsonData = new LitJson.JsonData();
            operationJsonData["ope"] = "play";
            // The index label comes from the base CardToIndexName. Cost is the card's Cost at the
            // moment of recording.
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["id"] = card.CardId;
            operationJsonData["name"] = card.BaseParameter.CardName;
            operationJsonData["cost"] = card.Cost;
            // The selected cards are written into the same operation object by the base
            // WriteSkillTargetInfoToJson before the entry is appended.
            WriteSkillTargetInfoToJson(selectedCards, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();
        }

        /// <summary>
        /// 攻撃操作記録
        /// </summary>
        /// <param name="attackCard">攻撃側カード</param>
        /// <param name="targetCard">攻撃対象カード</param>
        public override VfxBase RecordAttack(BattleCardBase attackCard, BattleCardBase targetCard) {
            var operationJsonData = new LitJson.JsonData();
            operationJsonData["ope"] = "attack";
            operationJsonData["index"] = CardToIndexName(attackCard);
            operationJsonData["id"] = attackCard.CardId;
            operationJsonData["name"] = attackCard.BaseParameter.CardName;
            // Both attacker and target are recorded by index label, id and name, so the entry
            // carries the attacker and target identities in one object.
            operationJsonData["target"] = CardToIndexName(targetCard);
            operationJsonData["target_id"] = targetCard.CardId;
            operationJsonData["target_name"] = targetCard.BaseParameter.CardName;
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();

            // Recording an attack adds no effect of its own. The caller gets the shared NullVfx
            // instance.
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// 進化操作記録
        /// </summary>
        /// <param name="originalCard">進化対象カード（効果適用前のカード）</param>
        /// <param name="card">カード</param>
        /// <param name="selectedCards">効果発動対象カード</param>
        public override void RecordEvolve(BattleCardBase originalCard, BattleCardBase card, System.Collections.Generic.IEnumerable<BattleCardBase> selectedCards) {
            var operationJsonData = new LitJson.JsonData();
            operationJsonData["ope"] = "evolve";
            // Index, id and name are taken from card, not from originalCard.
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["id"] = card.CardId;
            operationJsonData["name"] = card.BaseParameter.CardName;
            WriteSkillTargetInfoToJson(selectedCards, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();
        }

        /// <summary>
        /// 選択開始操作記録
        /// </summary>
        public override void RecordStartSelect(BattleCardBase card, bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// 対象選択記録
        /// </summary>
        public override void RecordSelect(BattleCardBase card, bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// 選択完了操作記録
        /// </summary>
        public override void RecordCompleteSelect(BattleCardBase card, bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// 合体選択対象ごとの開始操作記録
        /// </summary>
        public override void RecordStartChoice(BattleCardBase card, bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// チェンジカード生成開始操作記録
        /// </summary>
        public override void RecordStartFusion(BattleCardBase card) {
            // 非対応
        }

        /// <summary>
        /// 合体選択対象ごとの完了操作記録
        /// </summary>
        public override void RecordCompleteChoice(BattleCardBase card, bool isEvolve, System.Collections.Generic.List<BattleCardBase> chosenCardList) {
            // 非対応
        }

        /// <summary>
        /// 合体選択対象ごとのキャンセル操作記録
        /// </summary>
        /// <param name="isEvolve"></param>
        public override void RecordCancelChoice(bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// チェンジカード生成キャンセル操作記録
        /// </summary>
        public override void RecordCancelFusion() {
            // 非対応
        }

        /// <summary>
        /// 選択キャンセル操作記録
        /// </summary>
        /// <param name="isEvolve"></param>
        public override void RecordCancelSelect(bool isEvolve) {
            // 非対応
        }

        /// <summary>
        /// ターン開始操作記録
        /// </summary>
        public override void RecordTurnStart() {
            // The turn start time lives only in the field and is written to the header's
            // "turn_start_time". No operation entry is added, and each turn overwrites the
            // previous value.
            var unixTime = new DateTimeOffset(DateTime.Now.Ticks, new TimeSpan(0, 0, 0));
            _turnStartTime = unixTime.ToUnixTimeSeconds();
            WriteJsonData();
        }

        /// <summary>
        /// ターン終了操作記録
        /// </summary>
        public override void RecordTurnEnd() {
            var operationJsonData = new LitJson.JsonData();
            // A turn end entry holds only its "ope" tag.
            operationJsonData["ope"] = "turn_end";
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();
        }
        
        /// <summary>
        /// AI切り替え記録
        /// </summary>
        /// <param name="logicName">敵AI名</param>
        /// <param name="operationQueueCount">OperationQueueのCount</param>
        public void RecordChangeAI(string logicName, int operationQueueCount) {
            // This is public and not an override. Each call appends a "change_ai" entry with the
            // logic name and the queue count passed in.
            var operationJsonData = new LitJson.JsonData();
            operationJsonData["ope"] = "change_ai";
            operationJsonData["logic"] = logicName;
            operationJsonData["queue_count"] = operationQueueCount;
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();
        }
        
        /// <summary>
        /// カード選択状態で選択したカード一覧を記録する
        /// </summary>
        /// <param name="targetCards"></param>
        public override void RecordSkillTargets(
            System.Collections.Generic.IEnumerable<BattleCardBase> targetCards) {
            // Targets accumulate across calls and on top of those reloaded in the constructor. No
            // method in this class clears the list.
            foreach (var targetCard in targetCards) {
                _skillTargetList.Add(targetCard.GetName());
            }
            WriteJsonData();
        }

        /// <summary>
        /// 特殊対戦設定を記録する
        /// </summary>
        /// <param name="setting">特殊対戦設定</param>
        public void RecordSpecialBattleSetting(DataMgr.SpecialBattleSetting setting) {
            // 設定値がnullだった場合は記録を行わない
            if (setting == null) {
                // A null setting returns before writing, so the file is left as it was.
                return;
            }
            // All special battle values go to top-level setup keys prefixed
            // "story_special_battle_", and each call overwrites them.
            _setupJsonData["story_special_battle_player_attach_skill"] = setting.PlayerAttachSkillText;
            _setupJsonData["story_special_battle_enemy_attach_skill"] = setting.EnemyAttachSkillText;
            _setupJsonData["story_special_battle_player_start_pp"] = setting.PlayerStartPp;
            _setupJsonData["story_special_battle_enemy_start_pp"] = setting.EnemyStartPp;
            _setupJsonData["story_special_battle_player_start_life"] = setting.PlayerStartLife;
            _setupJsonData["story_special_battle_enemy_start_life"] = setting.EnemyStartLife;
            _setupJsonData["story_special_battle_id_override_in_battle_log"] = setting.IdOverrideInBattleLogText;
            WriteJsonData();
        }

        /// <summary>
        /// チェンジカードの作成記録
        /// </summary>
        public override void RecordCompleteFusion(BattleCardBase fusionCard, System.Collections.Generic.IEnumerable<BattleCardBase> ingredientCards) {
            var operationJsonData = new LitJson.JsonData();
            // The ingredient cards are stored through WriteSkillTargetInfoToJson in the same way
            // as play and evolve targets.
            operationJsonData["ope"] = "comp_fusion";
            operationJsonData["index"] = CardToIndexName(fusionCard);
            operationJsonData["id"] = fusionCard.CardId;
            operationJsonData["name"] = fusionCard.BaseParameter.CardName;
            WriteSkillTargetInfoToJson(ingredientCards, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);
            WriteJsonData();
        }

        /// <summary>
        /// ファイルフォーマットに従ったJSONデータを、ファイルに書き込む
        /// </summary>
        protected override void WriteJsonData() {
            // While the failure flag is set, nothing reaches the file. Record methods still update
            // the in-memory setup and lists, so the next write after the flag clears includes
            // those changes.
            if(RecoveryManagerBase.failedRecoveryFlag) {
                return;
            }

            // The whole document is rebuilt on each call rather than patched, so every Record
            // method's write costs time in proportion to the number of recorded operations.
            var headJsonData = new LitJson.JsonData();
            // The format version is fixed at 0.
            headJsonData["version"] = 0;
            headJsonData["battle_type"] = (int)_battleType;
            // "record_time" holds raw DateTime.Now ticks, unlike the Unix-second values used for
            // mulligan, opening and turn start.
            headJsonData["record_time"] = DateTime.Now.Ticks;
            headJsonData["turn_start_time"] = _turnStartTime;

            // The setup object is placed in the header as is, with every key set by the Record
            // methods so far.
            headJsonData["setup"] = _setupJsonData;

            // The operations array is rebuilt from the list each time, so the key is always
            // present, as an empty array if nothing has been recorded.
            headJsonData["operations"] = new LitJson.JsonData();
            headJsonData["operations"].SetJsonType(LitJson.JsonType.Array);
            foreach (var operationJsonData in _operationJsonDataList) {
                headJsonData["operations"].Add(operationJsonData);
            }

            // check部分の記録
            headJsonData["check"] = new LitJson.JsonData();
            // The "check" section is a snapshot of the current board taken at every write. It is
            // not accumulated.
            headJsonData["check"]["player"] = new LitJson.JsonData();
            headJsonData["check"]["player"].SetJsonType(LitJson.JsonType.Object);
            headJsonData["check"]["enemy"] = new LitJson.JsonData();
            headJsonData["check"]["enemy"].SetJsonType(LitJson.JsonType.Object);

            // Every write, including the one in the constructor, needs the battle manager instance
            // with both players available.
            var battlePlayer = BattleManagerBase.GetIns().BattlePlayer;
            var enemyPlayer = BattleManagerBase.GetIns().BattleEnemy;

            var playerHandJsonData = new LitJson.JsonData();
            playerHandJsonData.SetJsonType(LitJson.JsonType.Array);
            var playerInPlayJsonData = new LitJson.JsonData();
            playerInPlayJsonData.SetJsonType(LitJson.JsonType.Array);
            var enemyHandJsonData = new LitJson.JsonData();
            enemyHandJsonData.SetJsonType(LitJson.JsonType.Array);
            var enemyInPlayJsonData = new LitJson.JsonData();
            enemyInPlayJsonData.SetJsonType(LitJson.JsonType.Array);

            //PlayerのHand
            foreach (var card in battlePlayer.HandCardList) {
                // Hand and in-play cards are stored as GetName strings, the same form used for
                // mulligan and skill target entries.
                playerHandJsonData.Add(card.GetName());
            }
            //PlayerのInPlay
            foreach (var card in battlePlayer.InPlayCards) {
                playerInPlayJsonData.Add(card.GetName());
            }
            //EnemyのHand
            foreach (var card in enemyPlayer.HandCardList) {
                enemyHandJsonData.Add(card.GetName());
            }
            //EnemyのInPlay
            foreach (var card in enemyPlayer.InPlayCards) {
                enemyInPlayJsonData.Add(card.GetName());
            }

            headJsonData["check"]["player"]["hand"] = playerHandJsonData;
            headJsonData["check"]["player"]["inplay"] = playerInPlayJsonData;
            headJsonData["check"]["enemy"]["hand"] = enemyHandJsonData;
            headJsonData["check"]["enemy"]["inplay"] = enemyInPlayJsonData;

            var playerSelectedCardsJsonData = new LitJson.JsonData();
            playerSelectedCardsJsonData.SetJsonType(LitJson.JsonType.Array);
            foreach (var card in _skillTargetList) {
                playerSelectedCardsJsonData.Add(card);
            }
            // 保存されているスキルターゲットが0の時には記録しない
            if (playerSelectedCardsJsonData.Count > 0) {
                // The key is omitted when there are no targets, which is why the constructor
                // checks for "skill_targets" before reading it.
                headJsonData["skill_targets"] = playerSelectedCardsJsonData;
            }

            // This calls the override below, which always passes an empty override path to the
            // base writer.
            WriteJsonDataToFile(headJsonData);
        }

        /// <summary>
        /// ファイルフォーマットに従ったJSONデータを、ファイルに書き込む
        /// </summary>
        protected override void WriteJsonDataToFile(LitJson.JsonData jsonData, string overrideFilePath = "") {
            // AINetworkモードでは上書き情報は利用しないため、空文字列を指定
            base.WriteJsonDataToFile(jsonData, string.Empty);
        }
    }
}
