/*
 * Title step that makes sure a server list manager exists and a usable current server is known. It
 * requests the server list only when the current server info is missing or fails
 * ServerInfoAvailable. Success of that request finishes the step and failure cancels it.
 */
using UnityEngine;//MonoBehaviour用

namespace Wizard.Title
{
    /// <summary>
    /// サーバーリスト
    /// </summary>
    public class ServerListRequest : ITitleProc
    {
        //============================================================
        // メンバ
        //============================================================
        private bool _isFinished = false;
        private bool _isCanceled = false;

        //============================================================
        // プロパティ
        //============================================================
        public bool IsFinished { get { return _isFinished; } }
        public bool IsCanceled { get { return _isCanceled; } }
        
        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ServerListRequest()
        {
            ;
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Start()
        {
            
            //コールから差し替え済みだと思うけど念のため
            if (Cute.Toolbox.ServerListManager == null)
            {
                ServerListManager.CreateInstance();
            }

            //現在のサーバー情報がなければ取得
            if (Cute.Toolbox.ServerListManager.CurServerInfo == null 
                || Cute.Toolbox.ServerListManager.CurServerInfo != null && !Cute.Toolbox.ServerListManager.ServerInfoAvailable(Cute.Toolbox.ServerListManager.CurServerInfo))
            {
                // The second half of the condition rechecks CurServerInfo for null, although the
                // first half already covers that case. Together they trigger a fetch when the info
                // is missing or not available.
                GetServerList();
            }
            else
            {
                _isFinished = true;
            }
        }

        /// <summary>
        /// サーバーリストのリクエスト
        /// </summary>
        public void GetServerList()
        {
            // Only one of the callbacks is expected to run. A failure code sets IsCanceled, and a
            // runner that checks it stops the sequence.
            Cute.Toolbox.ServerListManager.GetServerList(
            () =>
            {
                _isFinished = true;
            },
            (failcode) =>
            {
                _isCanceled = true;
            });
        }
    }//く class ServerListRequest
}//く namespace Wizard.Title
