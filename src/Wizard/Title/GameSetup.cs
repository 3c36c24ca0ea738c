/*
 * Runs the title-screen startup as an ordered list of ITitleProc steps, one at a time, from a
 * coroutine. Each step is started once and then polled every frame. The runner moves on when the
 * step reports IsFinished and stops everything when it reports IsCanceled. Some instances are
 * shared between steps: the ResourceDownloader is read by BattleRecovery and FadeCreater, and the
 * MasterInitializer hands its recovery contents creator to NextSceneSwitcher. The list order is
 * therefore a dependency order as well as a display order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Title
{
    public class GameSetup
    {
        //============================================================
        // メンバ
        //============================================================
        // 中断フラグ
        public bool IsStop = false;

        // コルーチンの起動元インスタンス
        private MonoBehaviour m_coroutineObj;

        //初期化時のリトライ
        private TemporaryAssetDeleter _temporaryAssetDeleter;

        //ユーザーデータリクエスト
        private UserInfoRequest m_userInfoRequest;

        //リソースダウンロード
        private ResourceDownloader m_assetDownloader;

        private MasterInitializer m_masterInitializer;

        //============================================================
        // プロパティ
        //============================================================
        /// <summary>
        /// 処理実行中フラグ
        /// </summary>
        public bool IsRunning { get; set; }

        /// <summary>
        /// The step started last; it stays until the next one starts.
        /// </summary>
        public ITitleProc CurrentProc { get; private set; }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="coroutineObj"></param>
        public GameSetup(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;

            // These four are created once per GameSetup and reused by every StartSetup call. A
            // second call therefore gets the same instances, with whatever IsFinished state they
            // already hold.
            _temporaryAssetDeleter = new TemporaryAssetDeleter();
            m_userInfoRequest = new UserInfoRequest(m_coroutineObj);
            m_assetDownloader = new ResourceDownloader(m_coroutineObj);
            m_masterInitializer = new MasterInitializer(m_coroutineObj);
        }

        /// <summary>
        /// シーンの準備処理
        /// </summary>
        /// <returns>制御を返す</returns>
        public System.Collections.IEnumerator StartSetup()
        {
            IsRunning = true;
            IsStop = false;

            // The order carries data between steps. BattleRecovery sets isBattleRecovery before
            // MasterInitializer reads it, and MasterInitializer must finish before
            // NextSceneSwitcher reuses its BattleRecoveryContentsCreator.
            List<ITitleProc> procList = new List<ITitleProc>()
            {
                //軽いリクエスト群

                #region //ログ送信
                new TraceLogSender(),
                #endregion

                #region //リソースデータ破損時の一時ファイル削除
                _temporaryAssetDeleter,
                #endregion

                #region //リソースDB整備
                new ResourceDBBreakCheck(),
                #endregion

                #region //NT追加要求受け取り
                new NtLogoutCheckProc(),
                #endregion

                #region //NTAPI_07_02_02_signup
                new NtSignupProc(),
                #endregion

                #region //NTAPI_07_02_03 aas data load
                new NtAas.NtAasBeforeProc(),
                #endregion

                #region //待ち行列
                new Wizard.Title.Zenvalor.NtLoginQueueProc(m_coroutineObj),
                #endregion

                #region //ユーザー情報
                m_userInfoRequest,
                #endregion

                #region //NTAPI_07_02_03 aas data load
                new NtAas.NtAasProc(),
                #endregion

                #region //アセットダウンロード
                m_assetDownloader,
                #endregion

                #region //録画ホスティング
                new VideoHostingTitleProc(),
                #endregion

                #region //ユーザー名入力
                new UserNameInput(m_coroutineObj),
                #endregion

                #region //NTAPI_10_02_01 API01_02_01 ユーザ情報更新
                new UpLoadUserInfoToSDK(m_coroutineObj), // ユーザー名入力の後実行
                #endregion

                #region //対戦リカバリ確認
                new BattleRecovery(m_assetDownloader),
                #endregion

                #region //ルームリカバリ確認
                new RoomRecovery(),
                #endregion

                #region //リソース取得
                new FadeCreater(m_assetDownloader),
                #endregion                

                #region //NTログ送信
                new NtLogEnterMainScenceProc(false),
                #endregion

                #region //マスタデータ読み込み
                m_masterInitializer,
                #endregion

                #region //取得したばっかの埋め込みのCSVに抜けがある場合は再ダウンロード
                new MasterDataChecker(m_coroutineObj),
                #endregion

                #region //ゲーム設定
                new GameSettingsInitializer(m_coroutineObj),
                #endregion

                #region //規定値の初期設定
                new SaveDataFirstSetting(m_coroutineObj),
                #endregion

                #region //次のシーンへ切り替え
                new NextSceneSwitcher(m_coroutineObj.gameObject, m_coroutineObj, m_masterInitializer)
                #endregion
            };

            // Null means no step is active, so the next pass pulls a new one from the front of the
            // list.
            ITitleProc currentProc = null;

            while (!IsStop)
            {
                if (currentProc == null)
                {
                    currentProc = procList.FirstOrDefault();
                    // An empty list means every step has finished. IsRunning is cleared and the
                    // coroutine ends.
                    if (currentProc == null)
                    {
                        // 全ての処理が終了
                        IsRunning = false;
                        yield break;
                    }

                    procList.Remove(currentProc);
                    CurrentProc = currentProc;

                    // A shared instance that already reports finished is not started again. It is
                    // then dropped on the same frame by the check below.
                    if(!currentProc.IsFinished)
                    {
                        currentProc.Start();
                    }
                }

                // IsFinished is checked before IsCanceled, so a step that reports both counts as
                // finished. A step that finishes inside Start is dropped on the same frame, and
                // the next step starts one frame later. Each step therefore takes at least one
                // frame.
                if(currentProc.IsFinished)
                {
                    currentProc = null;
                }
                else if (currentProc.IsCanceled == true)
                {
                    // Cancellation abandons the remaining steps. CurrentProc keeps pointing at the
                    // step that cancelled.
                    IsRunning = false;
                    yield break;
                }

                // Setting IsStop ends the loop at the top of the next frame. That exit leaves
                // IsRunning unchanged.
                yield return null;
            }
        }

    }
}
