using UnityEngine.SocialPlatforms;
using UnityEngine;

namespace Cute
{
	/// <summary>
	/// Social utility for easier use
	/// </summary>
	public class SocialServiceUtility : MonoBehaviour
	{

		public bool IsRunning { get; protected set; }

		bool isLogin_;
		public bool IsLoggedIn 
		{
			get 
			{
				return isLogin_;
			}
			
			protected set
			{
				isLogin_ = value;
			}
		}
		public string SocialServiceUserId { get; private set; }
		public string FaceBookAccountId { get; private set; }
		public string FaceBookAuthenticationToken { get; private set; }
		public bool FaceBookIsLoggedIn { get { return true; } }

		public static SocialServiceUtility Instance { get; private set; }

		public static SocialServiceUtility CreateInstance()
		{
			if (null == Instance)
			{
				Instance = new GameObject(typeof(SocialServiceUtility).Name).AddComponent<SocialServiceUtility>();
				DontDestroyOnLoad(Instance);
			}

			return Instance;
		}

		private bool isCountTime;

		private void Update() {
			if (this.isCountTime)
			{
				this.checkTimeOut();
			}
		}
		
		private void Awake ()
		{
	    #if (UNITY_ANDROID && !UNITY_EDITOR)
			this.AndroidInit();
		#endif
		}

		private void AndroidInit()
		{
			
		}

		private void FbInit()
		{
			
		}
		
		public void FbSignIn(string nonce, System.Action<bool> onetimeCallback)
	    {
			
		}

		/// <summary>
		/// Start sign in process. So far failure and success callback are the same.
		/// </summary>
		/// <param name="onetimeCallback"></param>
		/// <returns></returns>
		public void SignIn(System.Action<bool> onetimeCallback)
		{
			// 通信中である間は、二重で接続を開始しない
			if (IsRunning) return;
			
			if (this.IsLoggedIn && null != this.SocialServiceUserId)
			{
				if (null != onetimeCallback)
				{
					onetimeCallback(this.IsLoggedIn);
				}
				return;
			}

			// 遷移開始
			this.IsRunning = true;

			var networkUI = Toolbox.NetworkManager.NetworkUI;
			networkUI.StartLoading();
			this.StartTimeCount();

			Social.localUser.Authenticate((bool success) =>
				{
					if (!this.IsRunning) return;
					this.IsRunning = false;

					networkUI.StopLoading();
					this.StopTimeCount();

					this.IsLoggedIn = success;
					this.SocialServiceUserId = Social.localUser.id;
					
					if (null != onetimeCallback)
					{
						onetimeCallback(success);
					}
				}
			);
		}

		public void FbSignOut() {
			
		}

		/// <summary>
		/// Tries to sign out the player.
		/// </summary>
		/// <param name="onetimeCallback"></param>
		/// <returns></returns>
		public void SignOut(System.Action onetimeCallback = null)
		{
			// サインイン状態にない場合にはサインアウトを行わない
			// メンテナンス->サインイン中の旧バージョンにおいては、スタック状態に入るため、それらの動作を回避する。
			// 遷移中である間は、二重で接続を開始しない
			if (!this.IsLoggedIn || this.IsRunning)
			{
				return;
			}

			// 遷移開始
			this.IsRunning = true;

			// GPSのApiがsignOutハンドラでのIsLoggedInを誤判断する不具合の暫定対処。アプリを閉じる流れにしか、本来的にはなっていないのでここではサインアウトじゃないかも。。
			this.IsRunning = false;

			this.IsLoggedIn = false;
			if (onetimeCallback != null)
			{
				onetimeCallback();
			}
		}

		public static string GetSocialServiceName()
		{
			return "";
		}
		
		public static int GetSocialServiceType()
		{
			return 0;
		}

		public void StartTimeCount()
		{
			this.isCountTime = true;
		}

		public void StopTimeCount()
		{
			this.isCountTime = false;
			this.timer = 0;
		}

		private float timer;

		private void checkTimeOut()
		{
			this.timer += Time.deltaTime;
			
			if (this.timer >= 30.0f)
			{
				this.timer = 0;
				var networkUI = Toolbox.NetworkManager.NetworkUI;
				networkUI.StopLoading();

				this.StopTimeCount();

				networkUI.OpenSocialServiceNoResponseErrorPopup();

				// 遷移中であるフラグをオフに
				this.IsRunning = false;
			}
		}


	}
}
