/*
 * Shows a small OK dialog with a lottery banner and a tweet button. Create builds the DialogBase,
 * puts the prefab inside it and only then sets the banner name and dialog fields; this works
 * because Unity does not run Start during Instantiate, so Start can already read them. Start loads
 * the banner asset asynchronously, and then Init assigns the texture, wires the button and
 * registers the unload for when the dialog closes. Pressing tweet fetches tweet data from the
 * server and closes the dialog when the request callback runs.
 */
using Cute;
using static Cute.Toolbox;
using System.Collections;
using UnityEngine;
using Wizard.Lottery;

namespace Wizard.Lottery
{
	/// <summary>
	/// ツイートダイアログ
	/// </summary>
	public class LotteryTwitterDialog : MonoBehaviour
	{
		private const int LOTTERY_TWITTER_DIALOG_DEPTH = 300;

		/// <summary>
		/// ツイート画像
		/// </summary>
		[SerializeField]
		private UITexture _textureBanner = null;

		/// <summary>
		/// ツイートボタン
		/// </summary>
		[SerializeField]
		private UIButton _buttonTweet = null;

		/// <summary>
		/// 実質的にダイアログを表すクラス
		/// </summary>
		private DialogBase _dialog = null;

		/// <summary>
		/// バナー名(取得に利用)
		/// </summary>
		private string _bannerName = string.Empty;

		/// <summary>
		/// 登録済みバナー名
		/// ダイアログ閉じるときのリソース削除に利用
		/// </summary>
		private string _loadedBannaerResourcePath = string.Empty;

		/// <summary>
		/// プレハブを生成する（本クラスを外で利用するときは必ずこの関数を使って作る）
		/// </summary>
		public static void Create(string bannerName)
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.S);
			dialog.SetTitleLabel(Data.SystemText.Get("Mission_0063"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

			GameObject prefab = Instantiate(Resources.Load("UI/layoutParts/Dialog/LotteryTwitterDialog")) as GameObject;
			LotteryTwitterDialog script = prefab.GetComponent<LotteryTwitterDialog>();
			dialog.SetObj(prefab);

			script._bannerName = bannerName;
			script._dialog = dialog;
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void Start()
		{
			// 取得名よりバナーリソースをロードする（通信せず端末内にキャッシュされたデータをロード）
			StartCoroutine(this.LoadBannerResource(() =>
			{
				// ダイアログ初期化
				Init();
			}
			));
		}

		private IEnumerator LoadBannerResource(System.Action onFinish)
		{
			// The load uses the non-fetch form of the path, while Init reads the texture back with
			// the fetch form built from the same banner name.
			string path = GetBannerTexturePath(isFetch: false);

			// 読み込み
			yield return Cute.Toolbox.ResourcesManager.LoadAssetAsync(path);

			// ロード済みリソースパスを登録
			_loadedBannaerResourcePath = path;

			// ロードが完了したら呼び出し元より渡されたアクションを実行する
			onFinish.Call();
		}

		/// <summary>
		/// ダイアログの初期化
		/// </summary>
		private void Init()
		{
			//ツイート用バナーの表示にローカルデータを用いる。許可取り忘れは注意。
			this._textureBanner.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(GetBannerTexturePath(isFetch: true));

			//ボタン整理
			this._buttonTweet.onClick.Clear();
			this._buttonTweet.onClick.Add(new EventDelegate(delegate()
			{
				OnClickTweetButton();
			}));

			// 破棄
			_dialog.OnClose += () =>
			{
				// リソース解放に利用する。
				UnloadResource();
			};
		}

		// リソースアンロード
		private void UnloadResource()
		{
			// ロードしていたバナーリソースを解放
			Cute.Toolbox.ResourcesManager.RemoveAsset(_loadedBannaerResourcePath);

			// 登録名をクリア
			_loadedBannaerResourcePath = string.Empty;
		}

		/// <summary>
		/// バナー画像パスを取得する
		/// </summary>
		private string GetBannerTexturePath(bool isFetch)
		{
			// Both paths are built from _bannerName under the Lottery asset type and differ only
			// in isFetch.
			return Cute.Toolbox.ResourcesManager.GetAssetTypePath(_bannerName, Cute.ResourcesManager.AssetLoadPathType.Lottery, isFetch);
		}

		/// <summary>
		/// ツイートボタンが押されたときの処理
		/// </summary>
		private void OnClickTweetButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			//はじめにRewardDataをちゃんと持ってきてローカルに保存しておかないとツイートしてくれないので注意。
			LotteryReceiveTweetDataTask task = new LotteryReceiveTweetDataTask();
			// The dialog is closed in the request callback for every result code, so it stays open
			// while the request is in flight.
			StartCoroutine(
				Toolbox.NetworkManager.Connect(task,
					(NetworkTask.ResultCode code) =>
					{
						//ローカルに保存しておく。
						var tweetData = task.LotteryTweetData;

						//ダイアログを閉じる。
						this._dialog.Close();
					} 
				)
			);
		}
	}
}
