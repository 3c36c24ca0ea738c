/*
 * Deletes a card master bundle left in the old location under persistentDataPath, then checks that
 * four text master bundles on disk pass AssetManager.CheckSavedDataAccuracy. If they fail, their
 * stored hashes are deleted and SoftwareReset.exec runs instead of finishing the step. Otherwise
 * the step finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.Title
{
    /// <summary>
    /// マスターデータ再ダウンロード
    /// </summary>
    public class MasterDataChecker : ITitleProc
    {
        private MonoBehaviour m_coroutineObj;

        private List<string> MasterDataNameList;

        //ファイルパス
        private static readonly string FILE_PATH_OLD_ASSETBUNDLE_CARDMASTER = Application.persistentDataPath + "/a/master_card_master.unity3d";

        public bool IsFinished { get; private set; }
        public bool IsCanceled { get { return false; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="coroutineObj">コルーチン</param>
        public MasterDataChecker(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }

        /// <summary>
        /// 処理開始
        /// </summary>
        public void Start()
        {
            m_coroutineObj.StartCoroutine(Check());
        }

        /// <summary>
        /// フレーム分割した準備処理
        /// </summary>
        /// <returns>制御を返す</returns>
        private IEnumerator Check()
        {
            // 端末のディスクに残っている旧形式のcardmasterを探して消してしまう。
            if (System.IO.File.Exists(FILE_PATH_OLD_ASSETBUNDLE_CARDMASTER))
            {
                try
                {
                    System.IO.File.Delete(FILE_PATH_OLD_ASSETBUNDLE_CARDMASTER);
                }
                catch (System.Exception ex)
                {
                    // A failed delete is only logged, and the check continues.
                    LocalLog.AccumulateTraceLog("旧CardMasater:" + FILE_PATH_OLD_ASSETBUNDLE_CARDMASTER + " の削除に失敗\n" + ex);
                }
            }

            MasterDataNameList = new List<string>
            {
                "master_cardnametextmaster.unity3d"
                ,"master_cardsetnametextmaster.unity3d"
                ,"master_cardvoicetextmaster.unity3d"
                ,"master_skilldesctextmaster.unity3d"
            };

            // Only these four names are checked. When the check fails, IsFinished stays false and
            // the coroutine ends after SoftwareReset.exec.
            if (!Cute.Toolbox.AssetManager.CheckSavedDataAccuracy(MasterDataNameList))
            {
                Cute.Toolbox.AssetManager.DeleteUnity3dAssetHash(MasterDataNameList);
                
                SoftwareReset.exec(null);               
                yield break;
            }

            IsFinished = true;

        } // IEnumerator Check()
    }
}
