/*
 * Decides at title startup whether an interrupted battle should be resumed, abandoned or ignored,
 * using Data.Load.data.BattleRecoveryStatus and the recovery files that RecoveryRecordManagerBase
 * checks for. Start either finishes at once or shows a two-button dialog and leaves the step
 * unfinished until a button callback runs. Resuming sets UIManager.isBattleRecovery and finishes
 * the step, so MasterInitializer and NextSceneSwitcher later take their recovery paths. Abandoning
 * sends an abort request and then goes through CompleteRecoveryCancel, which clears all recovery
 * state and calls SoftwareReset.exec. Closing a dialog without choosing a button sets IsCanceled,
 * which stops the step runner.
 */
using UnityEngine;
using Wizard.Battle.Recovery;
using Cute;

namespace Wizard.Title
{
    public class BattleRecovery : ITitleProc
    {
        //============================================================
        // メンバ
        //============================================================
        // リソースダウンロード制御
        private ResourceDownloader _resourceDownloader = null;

        //============================================================
        // プロパティ
        //============================================================
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Set only by the onCloseWithoutSelect handlers of the dialogs below; nothing resets it to
        /// false.
        /// </summary>
        public bool IsCanceled { get; private set; }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="resourceDownloader"></param>
        public BattleRecovery(ResourceDownloader resourceDownloader)
        {
            _resourceDownloader = resourceDownloader;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            // 対戦リカバリをスキップする場合はステータスをクリア
            if (_resourceDownloader.IsSkipBattleRecovery)
            {
                // With the status at 0, the status 1 and status 2 branches below both fall
                // through, and only the single-mode file check can still show a prompt.
                Data.Load.data.BattleRecoveryStatus = 0;
            }

            // AINetworkリカバリーファイルは存在するが開戦していない場合はスキップ
            if (Data.Load.data.BattleRecoveryStatus == 1
                && ( RecoveryRecordManagerBase.IsExistsNetworkRecoveryFile()
                || (RecoveryRecordManagerBase.IsExistsAINetworkRecoveryFile()
                    && LitJsonExtention.ToLongOrDefault(RecoveryOperationInfo.ReadRecoveryFile(OperationRecorderBase.RecordDirectoryPath + RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME)["setup"], "opening_start_time", 0) != 0)))
                    // AINetwork対戦中で勝敗未決定で異常終了?
                    // もしくは勝敗決定は行っていてもリザルト表示前に異常終了?
            {
                // 特に通信エラーが起きたとき, ライフが確定してないことがあると思われたが, そのパターンではネットワークファイルが永存するはず
                // 対戦リカバリ問い合わせ / 中断
                DialogBase dialog = CreateRecoveryConfirmDialog();
                // Reached when the status is 1 and either the network recovery file exists, or the
                // AI network file exists and its setup.opening_start_time is not 0. A missing key
                // also reads as 0, so an AI file from a match that never opened shows no prompt
                // here.
                dialog.onPushButton1 = () => StartGetRecoveryData();  // リカバリ
                dialog.onPushButton2 = () => RecoveryRetire();  // 中断
                dialog.onCloseWithoutSelect = () => IsCanceled = true;
                UIManager.GetInstance().closeInSceneLoading();
                // Returning with IsFinished false keeps the runner on this step until a button
                // callback finishes it, resets the game or sets IsCanceled.
                return;
            }

            if (Data.Load.data.BattleRecoveryStatus == 2) // 対戦リカバリ通過中に強制終了?
            {
                // API呼び出しを行って処理を終了
                RecoveryRetire();
                return;
            }

            if (RecoveryRecordManagerBase.IsExistsSingleRecoveryFile()) // シングルモードの記録ファイルが残っている
            {
                // シングルモードリカバリ問い合わせ / 中断
                var dialog = CreateRecoveryConfirmDialog();
                // Single mode resumes locally through Recovery(), with no RecoveryTask request,
                // unlike the network prompt above.
                dialog.onPushButton1 = () => Recovery();  // リカバリ
                dialog.onPushButton2 = () => SingleRecoveryRetire();  // 中断
                dialog.onCloseWithoutSelect = () => IsCanceled = true;
                UIManager.GetInstance().closeInSceneLoading();
                return;
            }

            // 戦闘中断時に生成されたファイルを削除
            RecoveryRecordManagerBase.DeleteRecoveryFile();

            // Only reached when no recovery prompt applies. Clearing isBattleRecovery makes
            // MasterInitializer skip recovery enemy loading and makes NextSceneSwitcher take its
            // normal path.
            UIManager.GetInstance().isBattleRecovery = false;
            IsFinished = true;
            if(Data.Load.data.RoomRecoveryStatus == 0)//ルームリカバリ中じゃない
            {
                //リソースダウンロードしていない
                if (_resourceDownloader == null || _resourceDownloader.IsDownloaded == false)
                {
                    if (OCFastCompetitionManager.GetInstance().isNeedReturn())
                    {
                        // IsFinished is turned off again so the runner waits for this dialog.
                        // Button 1 finishes the step with isOcFastNotBattleRecovery set, which
                        // NextSceneSwitcher reads later. Button 2 refuses the return and then runs
                        // CompleteRecoveryCancel.
                        IsFinished = false;
                        DialogBase dialog1 = UIManager.GetInstance().CreateDialogClose(false);
                        dialog1.SetText(Data.SystemText.Get("Nt_Offline_211"));
                        dialog1.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                        dialog1.SetButtonText(
                        Data.SystemText.Get("Title_0020"),
                        Data.SystemText.Get("Title_0021"));
                        dialog1.onPushButton1 = () => { UIManager.GetInstance().isOcFastNotBattleRecovery = true; IsFinished = true; ; };
                        dialog1.onPushButton2 = () => { OCFastCompetitionManager.GetInstance().OCFastRefuseReturn(() => { CompleteRecoveryCancel(); }); ; };
                        dialog1.SetFadeButtonEnabled(false); // フェードボタンを無効化する
                    }
                    else
                    {
                         UIManager.GetInstance().isOcFastNotBattleRecovery = false;
                    }
                }
            }
        }//Start()


        /// <summary>
        /// リカバリ確認ダイアログ生成
        /// </summary>
        private DialogBase CreateRecoveryConfirmDialog()
        {
            // Both recovery prompts share this layout: main text, two buttons, and a sub-text
            // object loaded from Resources and attached with SetObj. The callers assign the
            // handlers.
            SystemText st = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetText(st.Get("Title_0019"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(
                st.Get("Title_0020"),
                st.Get("Title_0021"));

            var obj = GameObject.Instantiate(Resources.Load("UI/layoutParts/Dialog/DialogSubText")) as GameObject;
            dialog.SetObj(obj);
            obj.GetComponent<DialogSubText>().SetSubText(st.Get("Title_0035"));
            return dialog;
        }

        /// <summary>
        /// 対戦リカバリデータ取得
        /// </summary>
        private void StartGetRecoveryData()
        {
            // The jp room data is cleared before the request. When the RecoveryTask callback
            // fires, Recovery() finishes the step, and a non-empty OCFastRoomNodeUrl also triggers
            // ocfastRecoverBack.
            OCFastCompetitionManager.GetInstance().ClearRecoverJpRoomData();
            RecoveryTask task = new RecoveryTask();
            task.SetParameter();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
                (r) =>
                {
                    Recovery();

                    UIManager.GetInstance().isOcFastNotBattleRecovery = false;
                    if (OCFastCompetitionManager.GetInstance()!= null && !string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                    {
                        OCFastCompetitionManager.GetInstance().ocfastRecoverBack();
                    }
                
                }));
        }

        /// <summary>
        /// //対戦リカバリ中断
        /// </summary>
        private void RecoveryRetire()
        {
            if (OCFastCompetitionManager.GetInstance().isNeedReturn())
            {
                // The refuse call gets an empty callback and is not waited on. The abort request
                // starts straight after it.
                OCFastCompetitionManager.GetInstance().OCFastRefuseReturn(() => { });
            }
            AbortRecoveryTask task = new AbortRecoveryTask();
            task.SetParameter();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
                (r) => { CompleteRecoveryCancel(); }));
        }

        /// <summary>
        /// シングル戦闘中断
        /// </summary>
        private void SingleRecoveryRetire()
        {
            AbortSoloPlayRecoveryTask task = new AbortSoloPlayRecoveryTask();
            // Unlike RecoveryRetire, this path skips the OC fast return check. The callback
            // ignores the returned code and always goes to CompleteRecoveryCancel.
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (code) =>
            {
                //ユーザ情報の取得は、ここではしなくて良いと思う
                CompleteRecoveryCancel();
            }));
        }

        /// <summary>
        /// リカバリ開始
        /// </summary>
        private void Recovery()
        {
            Data.Load.data.InitRecoveryStatus();
            // Later steps read this flag. MasterInitializer loads the recovery enemy's AI data,
            // and NextSceneSwitcher builds the battle manager.
            UIManager.GetInstance().isBattleRecovery = true;
            IsFinished = true;
        }

        /// <summary>
        /// 戦闘リカバリー完了後処理
        /// </summary>
        private void CompleteRecoveryCancel()
        {
            // リカバリステータス削除
            Data.Load.data.InitRecoveryStatus();

            // Status, flags and recovery files are all cleared before SoftwareReset.exec, so a
            // later run of Start finds none of them. IsFinished is not set on this path.
            UIManager.GetInstance().isBattleRecovery = false;

            // リカバリファイルを削除
            RecoveryRecordManagerBase.DeleteRecoveryFile();

            UIManager.GetInstance().isOcFastNotBattleRecovery = false;

            SoftwareReset.exec(null);
        }
    }//く class BattleRecovery
}//く namespace Wizard.Title
