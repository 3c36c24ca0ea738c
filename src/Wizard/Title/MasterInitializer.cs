/*
 * Loads system text and the UI download addition file list, then refreshes master data. When a
 * battle is being recovered, it also passes the recovered enemy's AI ids so the matching AI master
 * data loads with it. It keeps the recovery objects it builds (OperationInfo,
 * BattleRecoveryContentsCreator) in public fields, and NextSceneSwitcher reuses
 * BattleRecoveryContentsCreator. Refresh runs on the supplied MonoBehaviour and sets IsFinished
 * only after Data.Master reports loaded and any AI network enemy deck has been set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.BattleMgr;
using Wizard.Battle.Recovery;

namespace Wizard.Title
{
    /// <summary>
    /// マスタデータ
    /// </summary>
    public class MasterInitializer : ITitleProc
    {
        //ファイルリスト
        const string UIDOWNLOAD_ADDITION_FILELIST = "_additionalFileList";
        //_additionalFileList.unity3d

        //============================================================
        // プロパティ
        //============================================================
        private MonoBehaviour m_coroutineObj;

        /// <summary>
        /// バトルリカバリ復元コンテンツ/Masterデータロード時バトルリカバリ用
        /// </summary>
        public IBattleMgrContentsCreator BattleRecoveryContentsCreator;

        /// <summary>
        /// ネットワークリカバリ情報/アセットロード時
        /// </summary>
        public RecoveryOperationInfo OperationInfo;

        /// <summary>
        /// 処理の完了状態。処理が完了した後はtrue。
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// 処理がキャンセルされたときtrue。処理が完了しキャンセルされた場合trueを返す。キャンセルされていない場合またキャンセル処理が実行されていない場合、もしくは処理が完了していない場合はfalse。
        /// </summary>
        public bool IsCanceled { get { return false; } }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="coroutineObj">コルーチン</param>
        public MasterInitializer(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
            BattleRecoveryContentsCreator = null;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            m_coroutineObj.StartCoroutine(Refresh());
        }

        /// <summary>
        /// フレーム分割した準備処理
        /// </summary>
        /// <returns>制御を返す</returns>
        private IEnumerator Refresh()
        {
            //================================================================================
            //セーブデータ取得
            //================================================================================          

            //常に読む
            yield return m_coroutineObj.StartCoroutine(SystemText.TryLoad());

            // 後でロードするときのために必要なファイルのみデシリアライズしておく
            List<string> paths = new List<string>();
            // The path is built with false for loading the bundle. The callback builds the path
            // again with true for the file info list, so the same asset name gives two different
            // paths.
            paths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(
                UIDOWNLOAD_ADDITION_FILELIST,
                Cute.ResourcesManager.AssetLoadPathType.UiDownloadAddition, // 埋め込み領域ではなく、置き換え領域ファイルをロードする
                false));  // バンドル名をそのまま指定します（計算ではなく）

            Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupSync(paths, () =>
            {
                Data.Master.CreateUiDownloadAdditionFileInfoList(Cute.Toolbox.ResourcesManager.GetAssetTypePath(
                    UIDOWNLOAD_ADDITION_FILELIST,
                    Cute.ResourcesManager.AssetLoadPathType.UiDownloadAddition,
                    true)); // ディスク上のファイルにオリジナル名をつけてロードします

                // The asset group is removed once the file info list has been built from it.
                Cute.Toolbox.ResourcesManager.RemoveAssetGroup(paths);
                //すべてのMaster Dataロードに使用する
                Master.AICsvLoadingInfo aiInfo = null;

                // aiInfo stays null unless isBattleRecovery is set (by BattleRecovery.Recovery)
                // and the battle is single-type or an AI network recovery file exists. A plain
                // network recovery passes null.
                if(UIManager.GetInstance().isBattleRecovery)
                {
                    //戦闘リカバリからのロードの場合は、リカバリ情報の敵情報からAIのマスターデータを読み込む
                    DataMgr.BattleType battleType = RecoveryRecordManagerBase.GetRecoveryBattleType();
                    bool isAIRecovery = RecoveryRecordManagerBase.IsExistsAINetworkRecoveryFile();

                    BattleConditionEnemyInfo recoveryEnemyInfo = null;

                    if (DataMgr.IsSingleBattleType(battleType) || isAIRecovery)
                    {
                        if (isAIRecovery)
                        {
                            string recoveryFilePath = OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME;
                            // The AI network file takes priority over the single-battle type.
                            // OperationInfo is only assigned on this branch.
                            OperationInfo = new RecoveryOperationInfo(recoveryFilePath);
                            recoveryEnemyInfo = OperationInfo.SetupInfo.EnemyInfo;
                        }
                        else
                        {
                            RecoverySingleBattleMgrContentsCreator sbmcc =
                            new RecoverySingleBattleMgrContentsCreator();
                            recoveryEnemyInfo = sbmcc.GetSetupConditionInfo().EnemyInfo;
                            // Stored so NextSceneSwitcher can set up the single battle without
                            // building it again after master data is loaded.
                            BattleRecoveryContentsCreator = sbmcc;
                        }

                        // The deck, style and emote ids are read with .Value, so the recovered
                        // enemy info must carry all three.
                        aiInfo = new Master.AICsvLoadingInfo(recoveryEnemyInfo.AIDeckId.Value, recoveryEnemyInfo.AIStyleId.Value, recoveryEnemyInfo.AIEmoteId.Value);
                    }
                }

                Data.Master.Refresh(aiInfo);
                NtVersionManager.GetInstance().SaveCurVersion();
                Data.SystemText.Initialize();
            });
            //アセットバンドロード時に必要です
            while (!Data.Master.isMasterDataLoaded) { yield return null; }

            if (GameMgr.GetIns().IsAINetwork)
            {
                // AI戦リカバリ中はリカバリのみに使うValueDataにAIの情報を入れておく
                var recoveryFilePath = OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME;
                // The AI network recovery file is read again here rather than reusing
                // OperationInfo. This branch depends on GameMgr.IsAINetwork, not on
                // isBattleRecovery.
                var recoveryOperationInfo = new RecoveryOperationInfo(recoveryFilePath);
                var enemyInfo = recoveryOperationInfo.SetupInfo.EnemyInfo;
                GameMgr.GetIns().GetDataMgr().SetCurrentEnemyDeckDataFromAIDeck(enemyInfo.ClassId, enemyInfo.AIDifficulty.Value, enemyInfo.AILevel.Value, 20, enemyInfo.AIDeckId.Value, enemyInfo.AIStyleId.Value, -1,  false);
            }

            IsFinished = true;
        }
    }
}
