/*
 * Chooses and opens the first scene after title setup. The choices are a recovered battle, the OC
 * fast return flow, a tutorial scene, the room, the login bonus or MyPage. Start first reads the
 * tutorial step. Players past the tutorial fetch emblems, degrees and the full deck list in
 * sequence before Initialize, while tutorial players go straight to Initialize with no deck data.
 * Initialize reads flags set by earlier steps (isBattleRecovery, isOcFastNotBattleRecovery,
 * IsRoomRecovery) and reuses the recovery contents creator from MasterInitializer. Several
 * branches hand off to a battle manager or the OC fast flow and return early without setting
 * IsFinished or hiding the root object.
 */
using System.Collections;
using UnityEngine;
using Cute;
using Wizard.BattleMgr;
using Wizard.Battle.Recovery;

namespace Wizard.Title
{
    /// <summary>
    /// 次のシーンへの切り替え
    /// </summary>
    public class NextSceneSwitcher : ITitleProc
    {
        //============================================================
        // メンバ
        //============================================================
        private GameObject m_rootSceneObj = null;
        private MonoBehaviour m_coroutineObj;
        private UserTutorial m_tutorialInfo;
        private TutorialResultReporter m_tutorialReporter;

        public MasterInitializer m_masterInitializer;

        //============================================================
        // プロパティ
        //============================================================
        public bool IsFinished { get; private set; }

        public bool IsCanceled { get { return false; } }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="rootSceneObj"></param>
        /// <param name="coroutineObj"></param>
        /// <param name="masterInitializer"></param>
        public NextSceneSwitcher(GameObject rootSceneObj, MonoBehaviour coroutineObj, MasterInitializer masterInitializer)
        {
            m_rootSceneObj = rootSceneObj;
            m_coroutineObj = coroutineObj;
            m_masterInitializer = masterInitializer;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            m_tutorialInfo = Data.Load.data._userTutorial;

            // Per the existing comments, a step of 100 means the tutorial is cleared. Any other
            // value, including 1, 31 and 41, counts as in tutorial.
            if (m_tutorialInfo.tutorial_step != 100)
            {
                //チュートリアル中
                Initialize();
            }
            else
            {
                //チュートリアルクリア → 後の任意の場所で参照する可能性があるのでデッキ一覧は取っておく
                DeckInfoTask deckInfoTask = new DeckInfoTask();
                deckInfoTask.SetParameter(Format.All);

                // The deck request is wrapped so that the emblem request, then the degree request,
                // then the deck request run one after another. Initialize runs only in the deck
                // request's callback.
                UIManager.GetInstance().StartCoroutine(GetOwnedEmblemsAndDegrees(Cute.Toolbox.NetworkManager.Connect(deckInfoTask, (result) =>
                {
                    Initialize(deckInfoTask.DisplayDeckListParamData);
                })));
            }
        }

        /// <summary>The emblems and degrees the player has (the profile's choices list them), then the next request.</summary>
        private System.Collections.IEnumerator GetOwnedEmblemsAndDegrees(System.Collections.IEnumerator next)
        {
            // Each request is yielded to completion before the next starts. The passed-in
            // enumerator is started last.
            DegreeInfoTask degreeInfoTask = new DegreeInfoTask();
            degreeInfoTask.SetParameter();
            yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new EmblemInfoTask()));
            yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(degreeInfoTask));
            yield return UIManager.GetInstance().StartCoroutine(next);
        }

        /// <summary>
        /// 次のシーンへ切り替える
        /// </summary>
        /// <param name="displayDeckListParamData">デッキ一覧表示用パラメータ</param>
        public void Initialize(DisplayDeckListParamData displayDeckListParamData = null)
        {
            UIManager ui = UIManager.GetInstance();
            UIManager.ChangeViewSceneParam changeViewSceneParam = new UIManager.ChangeViewSceneParam();

            // Defaults: MyPage with a simple change. The branches below override either value.
            UIManager.ViewScene viewScene = UIManager.ViewScene.MyPage;

            changeViewSceneParam.IsSimpleChange = true;

            // The grey mask is shown only when CurServerInfo.IsGrey equals 2. It is hidden when
            // there is no server list manager or current server info. The same check repeats in
            // several branches below.
            if (ui.isBattleRecovery) // 対戦リカバリならば対戦シーンへ
            {
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2);
                }
                else
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(false);
                }
                // The flag is cleared before branching, so a later Initialize call will not take
                // this path again.
                ui.isBattleRecovery = false;
                var recoverytype = RecoveryRecordManagerBase.GetRecoveryBattleType();

                if (GameMgr.GetIns().IsAINetwork)
                {
                    // Under AI network the stored recovery type is replaced, so the network branch
                    // below is taken.
                    recoverytype = DataMgr.BattleType.RankBattle;// AI対戦はランク戦扱いなので
                }

                GameMgr.GetIns().GetDataMgr().m_BattleType = recoverytype;
                
                IBattleMgrContentsCreator bmcc = null;
                if (DataMgr.IsNetworkBattleType(recoverytype))
                {
                    bmcc = new RecoveryNetworkBattleMgrContentsCreator();
                    bmcc.RecoveryManager.Setup(displayDeckListParamData);
                    GameMgr.GetIns().SetBattleMgr(GameMgr.GetIns().IsAINetwork ? new AINetworkBattleManager(bmcc) as BattleManagerBase : new NetworkStandardBattleMgr(bmcc));
                    // Network recovery hands off to the battle manager and returns. No scene
                    // change runs here and IsFinished stays false.
                    return;
                }
                else
                {
                    //すでにアセットバンドル、マスターデータの読込が終わってるので再利用する
                    bmcc = m_masterInitializer.BattleRecoveryContentsCreator;
                    // A null creator means MasterInitializer did not find a single-battle
                    // recovery. The files are deleted and the flow falls through to the normal
                    // scene choice with MyPage.
                    if(bmcc!=null)
                    {
                        bmcc.RecoveryManager.Setup(displayDeckListParamData);
                        GameMgr.GetIns().SetBattleMgr(new SingleBattleMgr(bmcc));
                        viewScene = UIManager.ViewScene.Battle;
                    }
                    else
                    {
                        //子の時点でシングル対戦中である！というファイルは残るはずなのに、ロードやってみたらマスターデータから落ちてきた情報で判定するとシングル対戦中ではなかったときが確認された
                        //その記録は残る
                        RecoveryRecordManagerBase.DeleteRecoveryFile();
                    }
                }
            }
            else //バトルリカバリでないとき
            {
                //途中経過セーブなどにより残ってしまったファイルの削除
                RecoveryRecordManagerBase.DeleteRecoveryFile();
                // The flag is cleared whether or not a room node URL exists. Without a URL the
                // flow continues to the normal scene choice.
                if (UIManager.GetInstance().isOcFastNotBattleRecovery)
                {
                    UIManager.GetInstance().isOcFastNotBattleRecovery = false;
                    if (OCFastCompetitionManager.GetInstance() != null && !string.IsNullOrEmpty(OCFastCompetitionManager.GetInstance().OCFastRoomNodeUrl))
                    {
                        if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                        {
                            UIManager.GetInstance().NtGreyMask.SetActive(Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2);
                        }
                        else
                        {
                            UIManager.GetInstance().NtGreyMask.SetActive(false);
                        }
                        OCFastCompetitionManager.GetInstance().ocfastRecoverBack(true);
                        return;
                    }
                }
            }


            // Example: tutorial_step 1 opens Prologue, and TutorialStep 31 or 41 opens MyPage. Any
            // other in-tutorial step, such as 5, opens AreaSelect with a non-simple change, so no
            // lock count is added below.
            if (m_tutorialInfo.tutorial_step != 100)   //チュートリアル中
            {
                //NT灰色メンテ
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2);
                }
                else
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(false);
                }

                if (m_tutorialInfo.tutorial_step == 1)
                {
                    viewScene = UIManager.ViewScene.Prologue;
                    changeViewSceneParam.BeforeOpening += OnChangePrologue;
                }
                else if (m_tutorialInfo.TutorialStep == 31) // スタンプ開始
                {
                    viewScene = UIManager.ViewScene.MyPage;
                }
                else if (m_tutorialInfo.TutorialStep == 41) // アイテム開始
                {
                    viewScene = UIManager.ViewScene.MyPage;
                }
                else
                {
                    viewScene = UIManager.ViewScene.AreaSelect;
                    changeViewSceneParam.BeforeOpening += OnChangeAreaSelect;
                    changeViewSceneParam.IsSimpleChange = false; // カード獲得演出を見せる必要があるためシンプルモードを解除する
                }
            }

            // Room recovery overrides every earlier choice, including Battle. It always uses a
            // non-simple change.
            if (ui.IsRoomRecovery)//ルームリカバリー中
            {
                changeViewSceneParam.IsSimpleChange = false;
            }

            if (ui.IsRoomRecovery)
            {
                viewScene = UIManager.ViewScene.Room;
            }
            else if (viewScene == UIManager.ViewScene.MyPage && Data.Load.data.IsExistLoginBonusData())
            {
                //ログインボーナスシーンへ
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2);
                }
                else
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(false);
                }
                viewScene = UIManager.ViewScene.LoginBonus;
            }
            ui.ChangeViewScene(viewScene, changeViewSceneParam, null);
            // The view lock count is incremented only for simple changes.
            if (changeViewSceneParam.IsSimpleChange)
            {
                ui.Force_Increment_LockCountChangeView();
            }

            // シーンへ遷移したので、Rootを非表示にしておく。
            m_rootSceneObj.SetActive(false);


            // Reached only on paths that called ChangeViewScene.
            IsFinished = true;
        }

        /// <summary>
        /// Prologue遷移前の設定処理
        /// </summary>
        /// <param name="obj"></param>
        private void OnChangePrologue(GameObject obj)
        {
            // Registered as BeforeOpening for tutorial step 1. The prologue is told to continue to
            // AreaSelect, with class characters turned off.
            Prologue prologue = obj.GetComponent<Prologue>();
            prologue.SetNextScene(UIManager.ViewScene.AreaSelect);

            prologue.SetUseClassChar(false);
        }

        /// <summary>
        /// AreaSelect遷移前の設定処理
        /// </summary>
        /// <param name="obj"></param>
        private void OnChangeAreaSelect(GameObject obj)
        {
            // These are static settings on AreaSelectUI, so they stay in effect after this call.
            AreaSelectUI.AREASELECT_MODE = AreaSelectUI.AreaSelectMode.Tutorial;//チュートリアルモード
            AreaSelectUI._selectSectionId = 0;//第一セクションを選択
        }


        /// <summary>
        /// チュートリアルスキップ処理（チュートリアルステップを100にセット）
        /// </summary>
        /// <returns>制御を返す</returns>
        private IEnumerator UpDateTutorialStep(GameObject rootSceneObj, UserTutorial tutorialInfo)
        {
            // Reports the tutorial result, waits for it, and then starts itself again with the
            // same tutorialInfo. It reaches the LoadTask branch only when tutorial_step reads 100,
            // and that branch leads to OnRequestTutorialFinish after the card master is
            // initialized.
            if (tutorialInfo.tutorial_step == 100)
            {
                //エリアセレクト等でもカード出したので、LoadApiを再度流してカードマスターを最新の物にする
                UIManager ui = UIManager.GetInstance();
                LoadTask task = new LoadTask();
                task.SetParameter();
                ui.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (result) =>
                {
                    CardMaster.InitializeCardMaster(task.LoadDetailInstance.CardMasterUpdateInfo, OnRequestTutorialFinish);
                }, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode));
            }
            else
            {
                TutorialResultReporter reporter = new TutorialResultReporter();
                reporter.Report(true);

                while (!reporter.IsEnd)
                {
                    yield return null;
                }

                reporter.Destroy();
                m_coroutineObj.StartCoroutine(UpDateTutorialStep(rootSceneObj, tutorialInfo));
            }
        }

        /// <summary>
        /// チュートリアル終了処理
        /// チュートリアル以降のシーンを生成し、ゲームへ進行する
        /// </summary>
        private void OnRequestTutorialFinish()
        {
            ToolboxGame.SetUp.BuildFirstScene();

            // The scene change happens in the AssetBundleLoad callback, after all views are
            // destroyed and the asset bundle end flag is reset. This path does not set IsFinished.
            UIManager.GetInstance().AssetBundleLoad(() =>
            {
                UIManager ui = UIManager.GetInstance();
                ui.setAssetBundleEnd(false);

                ui.DestroyViewAll();
                ui.ChangeViewScene(Data.Load.data.IsExistLoginBonusData() ? UIManager.ViewScene.LoginBonus : UIManager.ViewScene.MyPage, null, null);
                // シーンへ遷移したので、Rootを非表示にしておく。
                m_rootSceneObj.SetActive(false);
            });
        }
    }
}
