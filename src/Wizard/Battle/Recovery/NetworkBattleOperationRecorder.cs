/*
 * Keeps a list of JSON operation entries for a network battle in memory and rewrites the whole
 * list to a recovery file after every entry it records. If the file already exists when the
 * recorder is built, its "operations" array is loaded back into the list, so recording carries on
 * after the earlier entries. If the file does not exist, an empty log is written at once. Most
 * base-class hooks for battle setup, decks, AI and quest data are empty here. Only mulligan, play,
 * attack, evolve, fusion, select, choice and turn-end calls add entries, each with an "operation"
 * name and a "seq" value from GetCurrentSequenceNumber.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BattleType = DataMgr.BattleType;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Recovery
{
    /// <summary>
    /// 通信対戦の全操作を記録するためのレコーダー
    /// </summary>
    public class NetworkBattleOperationRecorder : OperationRecorderBase
    {
        /// <summary>
        /// インスタンスを生成します
        /// </summary>
        /// <param name="filePath"></param>
        public NetworkBattleOperationRecorder(string filePath) : base(filePath)
        {
            // レコード中にロジックサーバに落ちちゃった場合はファイルを既に作成していることがあるので、
            // レコードのロードをかけて、記録を復元する。
            if (File.Exists(filePath))
            {
                // The saved entries are appended to the list before anything new is recorded.
                // Later writes then keep them in front, so the rewritten file extends the earlier
                // log instead of replacing it.
                JsonData recoveryLogData = RecoveryOperationInfo.ReadRecoveryFile(filePath);
                // If the file has no "operations" key, SetOperationDataList adds nothing. The
                // first write after that leaves only the operations recorded from then on in the
                // file.
                SetOperationDataList(recoveryLogData);
            }
            else
            {
                // Writing straight away creates the file with an empty operations array. A
                // recorder built later with the same path then takes the restore branch above,
                // even if nothing was recorded yet.
                WriteJsonData();
            }
        }

        /// <summary>
        /// 対戦の種類を記録します。
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordBattleType(BattleType battleType)
        {
        }

        /// <summary>
        /// 乱数のシードを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="randomSeed"></param>
        public override void RecordRandomSeed(int randomSeed)
        {
        }

        /// <summary>
        /// 背景の記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="backGroundId"></param>
        public override void RecordBackGroundId(int backGroundId)
        {
        }

        /// <summary>
        /// 音楽の記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="bgmId"></param>
        public override void RecordBgmId(string bgmId)
        {
        }

        /// <summary>
        /// クラスの記録をします。
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordClass(string playerName, int clanType)
        {
        }

        /// <summary>
        /// スリーブの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="sleeveId"></param>
        public override void RecordSleeve(string playerName, long sleeveId)
        {
        }

        /// <summary>
        /// エモートの記録を行います
        /// 通信対戦ではネットワーク通信をして上げないといけないのでここでは何もしない
        /// </summary>
        /// <param name="emoteId"></param>
        public override void RecordEmote(string playerName, string emoteId)
        {
        }

        /// <summary>
        /// キャラクターの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="charaId"></param>
        public override void RecordChara(string playerName, int charaId)
        {
        }

        /// <summary>
        /// デッキの記録を行います。
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordDeck(string playerName, char indexHeadChar, IEnumerable<int> cardIds)
        {
        }

        /// <summary>
        /// AI対戦の難易度記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="difficulty"></param>
        public override void RecordEnemyAIDifficulty(int difficulty)
        {
        }

        /// <summary>
        /// AI対戦のAIの思考ロジックのレベルを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="level"></param>
        public override void RecordEnemyAILogicLevel(int level)
        {
        }

        /// <summary>
        /// 対戦開始時の敵のライフの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="life"></param>
        public override void RecordEnemyAIMaxLife(int life)
        {
        }

        /// <summary>
        /// 対戦開始時の敵の使用デッキを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="deckId"></param>
        public override void RecordEnemyAIDeckId(int deckId)
        {
        }

        /// <summary>
        /// code gear専用です
        /// 対戦開始時の敵の強さを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="styleId"></param>
        public override void RecordEnemyAIStyleId(int styleId)
        {
        }

        /// <summary>
        /// code gear専用です
        /// 対戦開始時の敵の出すエモートを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="emoteId"></param>
        public override void RecordEnemyAIEmoteId(int emoteId)
        {
        }

        /// <summary>
        /// code gear専用です
        /// 対戦開始時の敵の内部エモートを使うかどうかを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="useInnerEmote"></param>
        public override void RecordEnemyAIUseInnerEmote(bool useInnerEmote)
        {
        }

        /// <summary>
        /// プレイヤーと敵のどちらが先攻かを記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordStartTurnIsPlayer(bool startTurnIsPlayer)
        {
        }

        /// <summary>
        /// 練習モードの場合の難易度の設定を記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordPracticeDifficultyDegreeId(int degreeId)
        {
        }

        /// <summary>
        /// プリビルドデッキの使用有無を記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordIsPreBuildDeck(bool isPreBuildDeck)
        {
        }

        /// <summary>
        /// ストーリーモードの場合の試用デッキの使用有無を記録します
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordIsTrialDeck(bool isTrialDeck)
        {
        }

        /// <summary>
        /// 限定ストーリーかを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordIsLimitedStory(bool isLimitedStory)
        {
        }

        /// <summary>
        /// 限定ストーリー時のキャラクターIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordStoryCharaId(int storyCharaId)
        {
        }

        /// <summary>
        /// クエストストーリー時のステージIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestStageId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のEnemyAIIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestEnemyAiId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のEnemyEmblemIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestEnemyEmblemId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のEnemyDegreeIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestEnemyDegreeId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のEnemyNtHonourIDを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestEnemyNtHonourId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のエモートの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="id"></param>
        public override void RecordQuestEnemyEmotionOverride(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のエモートの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        /// <param name="id"></param>
        public override void RecordQuestPlayerEmotionOverride(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時の高難易度ステージかを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestIsExtra(bool isExtra)
        {
        }

        /// <summary>
        /// クエストストーリー時のミッション指定戦かを記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestIsMockBattle(bool isMockBattle)
        {
        }

        /// <summary>
        /// クエストストーリー時のExtra敵のデッキスケジュールの記録を行う
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestExtraDeckScheduleId(int id)
        {
        }

        /// <summary>
        /// クエストストーリー時のミッション数の記録を行う
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordQuestMissionNecessaryInformation(BattleManagerBase.MissionNecessaryInformation missionNecessaryInformation)
        {
        }

        /// <summary>
        /// ベンチャーストーリーのアピール演出に関する情報の記録
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordScenarioInformation()
        {
        }

        /// <summary>
        /// マリガンが開始された記録をします
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordMulliganStart()
        {
        }

        /// <summary>
        /// バトルフィールドを変更するカードが含まれている場合記録する
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordPractice3DFieldId(int id)
        {
        }

        /// <summary>
        /// プレイヤーのマリガン時の交換するカードの記録を行います
        /// </summary>
        /// <param name="replaceCards"></param>
        public override void RecordPlayerMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards)
        {
            // Unlike play, attack and evolve, this entry has no IsPlayer check. Every call
            // produces an entry, and completeCards is not written into it.
            JsonData operationJsonData = new JsonData();

            JsonData abandonedCardsJsonData = new JsonData();
            // Fixing the type as an array means the field is written as an empty array when no
            // cards are replaced. Without it, an untyped JsonData would go into the entry.
            abandonedCardsJsonData.SetJsonType(JsonType.Array);
            foreach (BattleCardBase battleCardBase in replaceCards)
            {
                // Mulligan entries store each card's GetName value. Every other entry identifies
                // cards through CardToIndexName.
                abandonedCardsJsonData.Add(battleCardBase.GetName());
            }

            operationJsonData["operation"] = "mulligan";
            // The seq is read when the entry is built. If the network agent advances between
            // calls, each entry keeps the number current at its own recording.
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            operationJsonData["abandoned_cards"] = abandonedCardsJsonData;
            _operationJsonDataList.Add(operationJsonData);

            // Every recorded operation rewrites the complete file through WriteJsonData. The file
            // on disk therefore always matches the list, up to the last completed write.
            WriteJsonData();
        }

        /// <summary>
        /// 敵のマリガン時の交換するカードの記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordEnemyMulliganReplaceCards(IEnumerable<BattleCardBase> replaceCards, IEnumerable<int> completeCards)
        {
        }

        /// <summary>
        /// カードのプレイの記録を行います
        /// </summary>
        public override void RecordPlay(BattleCardBase card, BattleCardBase originalCard, IEnumerable<BattleCardBase> selectedCards)
        {
            // プレイヤーのカードでない場合は記録する必要が無い
            if (card.IsPlayer == false)
            {
                // An enemy play returns before an entry is built or the file is written. The log
                // therefore holds only plays of the player's own cards.
                return;
            }

            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "play";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // The played card is stored by the name CardToIndexName gives it, not by an object
            // reference. This keeps the entry in plain JSON that survives the write to file.
            operationJsonData["index"] = CardToIndexName(card);
            // The base helper writes the selected cards into this same entry object. It must run
            // before the Add below, so the saved entry already includes the targets.
            WriteSkillTargetInfoToJson(selectedCards, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// カードの攻撃の記録を行います
        /// </summary>
        public override VfxBase RecordAttack(BattleCardBase attackCard, BattleCardBase targetCard)
        {
            // プレイヤーのカードでない場合は記録する必要が無い
            if (attackCard.IsPlayer == false)
            {
                // Callers expect a VfxBase back even when nothing is recorded.
                // NullVfx.GetInstance() is returned on both paths, so this recorder never plays an
                // effect.
                return NullVfx.GetInstance();
            }

            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "attack";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            operationJsonData["index"] = CardToIndexName(attackCard);
            // The attack target goes through CardToIndexName with no IsPlayer check. Both the
            // attacker and the target are stored as index names in one entry.
            operationJsonData["target"] = CardToIndexName(targetCard);
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
            // The same NullVfx instance is returned after recording as on the early exit. Callers
            // see no difference between the two paths.
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// カードの進化の記録を行います
        /// </summary>
        public override void RecordEvolve(BattleCardBase originalCard, BattleCardBase card, IEnumerable<BattleCardBase> selectedCards)
        {
            // プレイヤーのカードでない場合は記録する必要が無い
            if (card.IsPlayer == false)
            {
                // As with plays, evolutions of enemy cards are skipped. An entry is added only
                // when the evolved card belongs to the player.
                return;
            }

            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "evolve";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            operationJsonData["index"] = CardToIndexName(card);
            WriteSkillTargetInfoToJson(selectedCards, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 融合完了の記録を行います
        /// </summary>
        public override void RecordCompleteFusion(BattleCardBase fusionCard, IEnumerable<BattleCardBase> ingredientCards)
        {
            // The fusion entries have no IsPlayer check. Any call to these methods adds an entry,
            // whichever side owns the fusion card.
            JsonData jsonData = new JsonData();

            jsonData["operation"] = "comp_fusion";
            jsonData["seq"] = GetCurrentSequenceNumber();
            jsonData["index"] = CardToIndexName(fusionCard);
            // The ingredient cards are passed where play and evolve pass their selected targets.
            // They are stored in the entry the same way as skill targets.
            WriteSkillTargetInfoToJson(ingredientCards, jsonData);
            _operationJsonDataList.Add(jsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 融合開始の記録を行います
        /// </summary>
        public override void RecordStartFusion(BattleCardBase fusionCard)
        {
            JsonData jsonData = new JsonData();

            jsonData["operation"] = "start_fusion";
            jsonData["seq"] = GetCurrentSequenceNumber();
            // Start and completion of a fusion are separate entries. The "start_fusion" entry
            // holds only the fusion card, and its ingredients appear later in "comp_fusion".
            jsonData["index"] = CardToIndexName(fusionCard);
            _operationJsonDataList.Add(jsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 融合解除の記録を行います
        /// </summary>
        public override void RecordCancelFusion()
        {
            JsonData jsonData = new JsonData();

            // A cancel carries only the operation name and seq, with no card index. It refers back
            // to whichever fusion was last started in the log.
            jsonData["operation"] = "cancel_fusion";
            jsonData["seq"] = GetCurrentSequenceNumber();
            _operationJsonDataList.Add(jsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択開始の記録を行います
        /// </summary>
        public override void RecordStartSelect(BattleCardBase card, bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "start_select";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            operationJsonData["index"] = CardToIndexName(card);
            // The flag is stored as an integer, not a JSON boolean. For example, isEvolve true
            // gives "bool": 1 and false gives "bool": 0, and the select and choice entries below
            // do the same.
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// カードの選択の記録を行います
        /// </summary>
        public override void RecordSelect(BattleCardBase card, bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "select";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // Each card picked during a selection becomes its own "select" entry. The log holds a
            // run of start_select, select entries, then comp_select or cancel_select.
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択完了の記録を行います
        /// </summary>
        public override void RecordCompleteSelect(BattleCardBase card, bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "comp_select";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // The completion entry names the card whose selection finished. The picked cards
            // themselves are already in the preceding "select" entries.
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択をキャンセルした時の記録を行います。
        /// </summary>
        public override void RecordCancelSelect(bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "cancel_select";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // Like the fusion cancel, this entry has no card index. Only the operation name, seq
            // and the evolve flag are kept.
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択開始の記録を行います
        /// </summary>
        public override void RecordStartChoice(BattleCardBase card, bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "start_choice";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // Choice entries use the same fields as select entries, with their own operation
            // names. "start_choice" has no chosen cards yet.
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択完了の記録を行います
        /// </summary>
        public override void RecordCompleteChoice(BattleCardBase card, bool isEvolve, List<BattleCardBase> chosenCardList)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "comp_choice";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            operationJsonData["index"] = CardToIndexName(card);
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            // Unlike comp_select, the completion of a choice carries the chosen cards inside the
            // entry itself, through the same helper as play targets.
            WriteSkillTargetInfoToJson(chosenCardList, operationJsonData);
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// 選択をキャンセルした時の記録を行います。
        /// </summary>
        public override void RecordCancelChoice(bool isEvolve)
        {
            JsonData operationJsonData = new JsonData();

            operationJsonData["operation"] = "cancel_choice";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            // A cancelled choice stores only the evolve flag and seq. No card index is written,
            // matching cancel_select.
            operationJsonData["bool"] = isEvolve ? 1 : 0;
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// ターン開始の記録を行います
        /// </summary>
        public override void RecordTurnStart()
        {
            // ターン開始の操作はないが、プレーンレコードを踏襲する。
        }

        /// <summary>
        /// ターン終了の記録を行います
        /// </summary>
        public override void RecordTurnEnd()
        {
            JsonData operationJsonData = new JsonData();

            // This is the only turn-related entry. RecordTurnStart is empty, so turn boundaries in
            // the log are marked only by "turn_end".
            operationJsonData["operation"] = "turn_end";
            operationJsonData["seq"] = GetCurrentSequenceNumber();
            _operationJsonDataList.Add(operationJsonData);

            WriteJsonData();
        }

        /// <summary>
        /// スキルの対象の記録を行います
        /// 通信対戦では一旦何もしない
        /// </summary>
        public override void RecordSkillTargets(IEnumerable<BattleCardBase> targetCards)
        {
        }

        /// <summary>
        /// データをファイルに書き込みます
        /// </summary>
        protected override void WriteJsonData()
        {
            // A new root object is built on every write, and every entry in the list is copied
            // into it. The work per write grows with the number of recorded operations.
            JsonData dataJsonData = new JsonData();
            dataJsonData["operations"] = new JsonData();
            // The type is set before the loop. With zero entries, as on the constructor's first
            // write, the file still gets an empty "operations" array.
            dataJsonData["operations"].SetJsonType(JsonType.Array);

            foreach (JsonData d in _operationJsonDataList)
            {
                dataJsonData["operations"].Add(d);
            }

            // The finished root object is handed to the base class's file writer, with an empty
            // string as the second argument.
            WriteJsonDataToFile(dataJsonData, "");
        }

        /// <summary>
        /// ファイルから読み込んだ記録データをリストにセットします
        /// </summary>
        /// <param name="recoveryLogData"></param>
        private void SetOperationDataList(JsonData recoveryLogData)
        {
            // Only the "operations" key is read from the recovery data. Any other keys in the file
            // are ignored, and the next write drops them.
            if (recoveryLogData.Keys.Contains("operations"))
            {
                JsonData operationsData = recoveryLogData["operations"];
                // Entries are added by index from 0 upward, so the restored list keeps the order
                // they had in the file.
                for (int i = 0; i < operationsData.Count; i++)
                {
                    _operationJsonDataList.Add(operationsData[i]);
                }
            }
            else
            {
                // A missing key is only traced, not thrown. Construction still succeeds, and
                // recording continues from an empty list.
                LocalLog.AccumulateTraceLog("operations key is not found in recovery file");
            }
        }

        /// <summary>
        /// 現在のシーケンス番号を取得し、操作は0始まりで記録しているので、それに合わせる
        /// </summary>
        private int GetCurrentSequenceNumber()
        {
            // エージェントが存在しない場合は0を返す
            if (ToolboxGame.RealTimeNetworkAgent != null)
            {
                // The agent's number is shifted up by one. For example, if the agent reports 4,
                // the entry is stored with "seq": 5.
                return ToolboxGame.RealTimeNetworkAgent.GetCurrentSequenceNumber() + 1;
            }
            else
            {
                // Without a network agent, every entry gets seq 0. Entries recorded then can only
                // be told apart by their position in the list.
                return 0;
            }
        }
    }
}
