using UnityEngine;
using System.Collections;
using static Cute.Toolbox;
using AOT;

namespace Cute
{
	/// <summary>
	/// Other app bgm interlocking
	/// </summary>
	public class OtherAppBgmInterlocking : MonoBehaviour
	{

		/// <summary>
		/// The single surviving instance. Later duplicates destroy themselves in Awake.
		/// </summary>
		public static OtherAppBgmInterlocking instance;

		[SerializeField]
		private bool enableInterlocking = true;		///< If function is enable, it will press BGM volume when other application playing BGM.

		private const string CATEGORY_NAME = "BGM";
		private bool isPauseRequestMyselfAudio;
		private CriAtomServer criAtomServer;

			
		private void Awake ()
		{
			// (DontDestroy側)が常に残るようにする
			if (OtherAppBgmInterlocking.instance == null) {
				// The first instance persists across scenes. Any later one is destroyed and stops
				// here before touching the pause flag.
				OtherAppBgmInterlocking.instance = this;
				DontDestroyOnLoad (this.gameObject);
			} else {
				Destroy( this.gameObject );
				return;
			}

			// OnApplicationPauseが初回に呼ばれた時点（other objectのstart or awake時）では、appControllerプラグインのコールバック設定が未実施
			// 初回フラグを保持するようにしました
			this.isPauseRequestMyselfAudio = IsOtherAudioPlaying();
		}

		IEnumerator Start ()
		{
			// Waits for the boot system, then for the CRI server, before hooking its pause events.
			while (Toolbox.BootSystem == null) {
				yield return null;
			}

			// 遅延初期化であるため、Awake時にはUnityやCriの初期化が未完了の場合がある
			// 現状より確実に処理できるように、Startで行ってください
			// Unityの初期化はシーンロード時まで遅延してCriで初期化される
			// そのため、instanceはシーンロード時まで有効な値が設定されない
			// InitializeAcfをしないとCriAtomServerはrootフォルダに作責めされないので、それを待つ処理。
			this.criAtomServer = this.GetCriAtomServerInstanceViaReflection();
			// Polls every frame, because the server instance exists only after CRI has
			// initialized, which can be as late as scene load.
			while (this.criAtomServer == null) {
				yield return null;
				this.criAtomServer = this.GetCriAtomServerInstanceViaReflection();
			}


			// These handlers are removed in OnDestroy, so the server does not call into a
			// destroyed object.
			this.criAtomServer.onApplicationPausePreProcess += this.OnApplicationPausePreProcess;
			this.criAtomServer.onApplicationPausePostProcess += this.OnApplicationPausePostProcess;

			// 初期化後の実行処理を追加
			this.InterlockingOnStarted();
		}

		/// <summary>
		/// 他アプリBGM連動機能OFFAudio周りの処理実行が必要に<br \>
		/// </summary>
		public bool EnableIOSMediaLibraryAuthorization()
		{
			return false;
		}

		/// <summary>
		/// 他アプリBGM連動機能OFFAudio周りの処理実行が必要に<br \>
		/// </summary>
		public void SetEnableOtherAppBgmInterlock(bool enable)
		{
			// それぞれ、設定変更前に催促したほうがいい処理がわかれていて微妙なので
			// 判定保存用の変数を経由して、同じ実行経路通るよう処理

			// 変更前の状態
			bool pre = this.enableInterlocking;

			// 設定変更
			this.enableInterlocking = enable;

			// 共通処理
			this.InterlockingOnStarted();


			// ここから個別処理

			// ここには、iosのパターンしか引っかからない
			// OFF→ONの場合には、何もすることがない
			if (enable != pre && !enable)
			{
				// ON→OFFの切り替わりタイミングだけ実行
				CriAtomExCategory.Pause( OtherAppBgmInterlocking.CATEGORY_NAME, false );
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is media library authorized.
		/// </summary>
		/// <value><c>true</c> if this instance is media library authorized; otherwise, <c>false</c>.</value>
		public bool IsMediaLibraryAuthorized()
		{
			return true;

		}
		
		private bool IsMediaLibraryNotDetermined()
		{
			return false;
		}

		public static void RequestMediaLibraryAuthorization(System.Action<bool> onComplete)
		{
		}
		

		private delegate void OnCompleteCallback(bool authorized);

		[MonoPInvokeCallback(typeof(OnCompleteCallback))]
		private static void OnRequestComplete( bool authorized)
		{
			// The callback runs at most once, because it is cleared after it is called.
			if (_onComplete != null)
			{
				_onComplete(authorized);
				_onComplete = null;
			}
		}
		
		private static System.Action<bool> _onComplete = null;





		/// <summary>
		/// With interlocking on, it follows the last recorded state of other apps' audio. With it
		/// off, it hands over to focus handling instead.
		/// </summary>
		private void InterlockingOnStarted()
		{
			// 連携機能有効時
			if (this.enableInterlocking)
			{
				// 他アプリのBGM稼働状況に合わせて一時停止
				this.PauseMyselfAudio(this.isPauseRequestMyselfAudio);
			}
			else
			{
				// OFFの場合
				this.FocusMyselfAudio(true);
			}
		}

		private void OnDestroy()
		{
			// イベント削除
			if (this.criAtomServer != null)
			{
				this.criAtomServer.onApplicationPausePreProcess -= this.OnApplicationPausePreProcess;
				this.criAtomServer.onApplicationPausePostProcess -= this.OnApplicationPausePostProcess;
			}
		}
		
		/// <summary>
		/// Raises the application pause pre process event.
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		public void OnApplicationPausePreProcess(bool pause)
		{
			// 連動機能有効が有効の場合
			if (this.enableInterlocking)
			{
				// アプリが停止要求されていない場合
				if (!pause)
				{
					// BGM再生中で有るかどうかを保持しておく
					this.isPauseRequestMyselfAudio = IsOtherAudioPlaying();
				}
			}
		}
		
		/// <summary>
		/// Raises the application pause post process event.
		/// </summary>
		/// <param name="pause">If set to <c>true</c> pause.</param>
		public void OnApplicationPausePostProcess(bool pause)
		{
			// 他アプリコールバック有効の場合
			if (this.enableInterlocking)
			{
				// アプリが停止要求されていない場合
				if (!pause)
				{
					// Runs only on resume, using the flag recorded in the pre-process step.
					this.PauseMyselfAudio(this.isPauseRequestMyselfAudio);
				}
			}
			else
			{
				// 他アプリコールバック無効の場合
				this.FocusMyselfAudio(!pause);
			}
		}

		/// <summary>
		/// Pauses the myself audio.
		/// </summary>
		/// <param name="isPauseMyselfAudio">A flag. (true ⇒ app is pausing / false ⇒ app not pausing)</param>
		private void PauseMyselfAudio ( bool isPauseMyselfAudio )
		{
			// This pauses or resumes every cue in the BGM category as a group.
			CriAtomExCategory.Pause( OtherAppBgmInterlocking.CATEGORY_NAME, isPauseMyselfAudio );
			UnisdkMgr.GetInstance ().Log ("CriAtomExCategory.Pause: BGMisPauseMyselfAudio = "+isPauseMyselfAudio.ToString ());
		}

		/// <summary>
		/// Focuses the myself audio.
		/// </summary>
		/// <param name="isFocusMyselfAudio">A flag. (true ⇒ focus / false ⇒ no focus)</param>
		private void FocusMyselfAudio ( bool isFocusMyselfAudio )
		{
		}
		
		/// <summary>
		/// Is the BGM playing an app other than yours?
		/// </summary>
		/// <returns>true ⇒ playing / false ⇒ not playing</returns>
		private bool IsOtherAudioPlaying ()
		{
			return false;
		}

		/// <summary>
		/// Cris the atom server instance via reflection.
		/// </summary>
		private CriAtomServer GetCriAtomServerInstanceViaReflection ()
		{
			// Reads the private static _instance field, because no public accessor is used here.
			// It returns null until the server has been created.
			var instance = typeof(CriAtomServer).GetField("_instance",
			                   System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
							.GetValue (null);
			return instance as CriAtomServer;
		}
	}
}
