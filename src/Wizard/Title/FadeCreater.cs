/*
 * Starts the fade that closes the title screen and shows the in-scene loading display once the
 * fade completes. The title start sound plays only when ResourceDownloader reports nothing was
 * downloaded. IsFinished becomes true only inside the fade callback.
 */
using UnityEngine;

namespace Wizard.Title
{
	public class FadeCreater : ITitleProc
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

        public bool IsCanceled { get { return false; } }

        //============================================================
        // メソッド
        //============================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="resourceDownloader"></param>
        public FadeCreater(ResourceDownloader resourceDownloader)
        {
            _resourceDownloader = resourceDownloader;
        }

        /// <summary>
        /// 実行
        /// </summary>
		public void Start()
		{
            // The resource downloader is dereferenced without a null check, so the constructor
            // argument must be non-null.
            if (!_resourceDownloader.IsDownloaded)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TITLE_START);
            }

			UIManager.GetInstance().CreatFadeClose(() =>
			{
				UIManager.GetInstance().createInSceneLoading();
                IsFinished = true;
			});
		}
	}
}
