/*
 * Shared on-screen parts of the login bonus screens: the title label, the skip button, the touch
 * prompt and the next-reward banner. Awake fills the skip and touch labels from system text,
 * caches the touch label's TweenAlpha and hides the banner, so the other methods assume Awake has
 * run. Base calls SetTitleLabel during build, which keeps the title hidden until ShowTitleLabel
 * fades it in. Base also plays DisplayNextInfo, and HideNextInfo cuts the banner off when the
 * sequence ends. The skip and touch methods only set a click callback or toggle visibility.
 */
using System.Collections;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Arena;


namespace Wizard.UI.LoginBonus
{
	/// <summary>
	/// 各種ログインボーナスで共通する処理を持つクラス.
	/// </summary>
	public class Common : MonoBehaviour
	{
		// フィールド
		[SerializeField] private UILabel _label_title;

		/// <summary>
		/// The same object is both the click target and what ActivateSkipBtn and InactivateSkipBtn
		/// switch on and off.
		/// </summary>
		[SerializeField] private GameObject _obj_skipBtn;
		[SerializeField] private UILabel _label_skipBtn;

		[SerializeField] private GameObject _obj_touchRoot;
		[SerializeField] private UILabel _label_touch;

		/// <summary>
		/// Root of the next-reward banner; it is active only while DisplayNextInfo plays.
		/// </summary>
		[SerializeField] private UIPanel _panel_nextInfoRoot;
		[SerializeField] private UISprite _sprite_nextInfo;
		[SerializeField] private UILabel _label_nextInfo;

		/// <summary>
		/// The banner slides in from x = 1500 to 0 over 0.5 s, stays for 1.5 s, then slides out to
		/// x = -1500 over 0.3 s.
		/// </summary>
		private const float NEXTLABEL_MOVEIN_SEC = 0.5f;
		private static readonly Vector3 NEXTLABEL_POS_FRAMEIN = new Vector3(1500, 0, 0);
		private const iTween.EaseType NEXTLABEL_MOVEIN_EASETYPE = iTween.EaseType.easeInOutExpo;

		private static readonly Vector3 NEXTLABEL_POS_FRAMEOUT = new Vector3(-1500, 0, 0);
		private const float NEXTLABEL_MOVEOUT_SEC = 0.3f;
		private const iTween.EaseType NEXTLABEL_MOVEOUT_EASETYPE = iTween.EaseType.easeInOutExpo;

		private const float NEXTLABEL_MOVEWAIT_SEC = 1.5f;

		/// <summary>
		/// Looked up in Awake, so ActivateTouchObject needs the touch label to carry a TweenAlpha.
		/// </summary>
		private TweenAlpha _tweenAlpha_touchLabel; // タッチラベルのパネルのtweenAlpha

		// 初期化
		private void Awake()
		{
			var systemText = Data.SystemText;

			_label_skipBtn.text = systemText.Get("Scenario_0003"); // タイトルへボタン
			_label_touch.text = systemText.Get("Common_0146"); // 画面をタッチしてください

			_tweenAlpha_touchLabel = _label_touch.gameObject.GetComponent<TweenAlpha>();

			_panel_nextInfoRoot.gameObject.SetActive(false); // 次回ログイン時の報酬演出ルートを非表示にしておく
		}

		#region TitleLabel

		/// <summary>
		/// タイトルのテキストを設定する.
		/// </summary>
		/// <param name="text">タイトルのテキスト.</param>
		public void SetTitleLabel(string text)
		{
			_label_title.text = text;
			_label_title.alpha = 0;
		}

		/// <summary>
		/// タイトルラベルを表示する.
		/// </summary>
		/// <param name="time_0">移動にかかる時間.</param>
		/// <param name="time_1">ふわっと移動にかかる時間.</param>
		/// <returns>遅延実行させる.</returns>
		public IEnumerator ShowTitleLabel(float time_0, float time_1)
		{
			// The current local position is taken as the resting position, so the label must be at
			// rest when this is called. Over time_0 the label fades in and drops from 100 to 10
			// above rest, then over time_1 it settles the last 10; Base passes 0.3 and 0.7
			// seconds.
			Vector3 pos = _label_title.transform.localPosition;
			_label_title.transform.localPosition = pos + Vector3.up * 100f;

			TweenAlpha.Begin(_label_title.gameObject, time_0, 1f);

			iTween.MoveTo(_label_title.gameObject,
				iTween.Hash("y", pos.y + 10f, "time", time_0, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

			yield return new WaitForSeconds(time_0);

			// Snaps to the first tween's target, so the second move starts from exactly 10 above
			// rest.
			_label_title.transform.localPosition = pos + Vector3.up * 10f;

			iTween.MoveTo(_label_title.gameObject,
				iTween.Hash("y", pos.y, "time", time_1, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
		}

		#endregion

		#region SkipBtn

		/// <summary>
		/// スキップボタンにコールバックを設定する.
		/// </summary>
		/// <param name="callback">設定するコールバック処理.</param>
		public void SetCallbackToSkipBtn(System.Action callback)
		{
			// Replaces any earlier onClick handler.
			UIEventListener.Get(_obj_skipBtn).onClick = (GameObject g) => { callback(); };
		}

		/// <summary>
		/// スキップボタンを有効化する.
		/// </summary>
		public void ActivateSkipBtn()
		{
			_obj_skipBtn.SetActive(true);
		}

		/// <summary>
		/// スキップボタンを無効化する.
		/// </summary>
		public void InactivateSkipBtn()
		{
			_obj_skipBtn.SetActive(false);
		}

		#endregion

		#region TouchObject

		/// <summary>
		///  タッチ表示を有効化する.
		/// </summary>
		public void ActivateTouchObject()
		{
			_obj_touchRoot.SetActive(true);

			// Orders the alpha bounds low to high, then assigns them to from and to according to
			// the tween's current direction. With from 1 and to 0.2, Forward gives from 0.2 and to
			// 1, while Reverse keeps from 1 and to 0.2; the tween is then reset and played
			// forward.
			float tweenFrom = _tweenAlpha_touchLabel.from;
			float tweenTo = _tweenAlpha_touchLabel.to;

			if (tweenFrom > tweenTo)
			{
				float temp = tweenFrom;
				tweenFrom = tweenTo;
				tweenTo = temp;
			}

			bool isForward = _tweenAlpha_touchLabel.direction == AnimationOrTween.Direction.Forward;

			_tweenAlpha_touchLabel.from = isForward ? tweenFrom : tweenTo;
			_tweenAlpha_touchLabel.to = isForward ? tweenTo : tweenFrom;

			_tweenAlpha_touchLabel.ResetToBeginning();
			_tweenAlpha_touchLabel.PlayForward();
		}

		/// <summary>
		///  タッチ表示を無効化する.
		/// </summary>
		public void InactivateTouchObject()
		{
			_obj_touchRoot.SetActive(false);
		}

		#endregion

		#region NextInfo

		/// <summary>
		/// 次回ログイン時の報酬情報を表示する.
		/// </summary>
		/// <param name="nextReward">次回ログイン時の報酬情報.</param>
		/// <returns>遅延実行させる.</returns>
		public IEnumerator DisplayNextInfo(Reward nextReward)
		{
			// 次回ログイン時の報酬演出ルートをアクティブ化しておく
			_panel_nextInfoRoot.gameObject.SetActive(true);

			// 次回ログイン時の報酬演出ルートのラベルを設定しておく
			_label_nextInfo.text = Data.SystemText.Get("LoginBonus_0002", nextReward.UserGoodsData.Name, nextReward.num.ToString());

			// --- イン ---
			// 次回ログイン時の報酬演出ルートを初期位置にしておく
			_panel_nextInfoRoot.transform.localPosition = NEXTLABEL_POS_FRAMEIN;

			// 次回ログイン時の報酬演出ルートを透明にしておく
			_panel_nextInfoRoot.alpha = 0f;

			// 次回ログイン時の報酬演出ルートをフェードインする
			TweenAlpha.Begin(_panel_nextInfoRoot.gameObject, NEXTLABEL_MOVEIN_SEC, 1f);

			// 次回ログイン時の報酬演出ルートの移動処理を止めて
			iTween.Stop(_panel_nextInfoRoot.gameObject);

			// 次回ログイン時の報酬演出ルートを NEXTLABEL_MOVEIN_SEC かけて
			// NEXTLABEL_MOVEIN_EASETYPE で 0 の位置へ移動する
			iTween.MoveTo(_panel_nextInfoRoot.gameObject,
				iTween.Hash("islocal", true, "x", 0f, "time", NEXTLABEL_MOVEIN_SEC,
					"easetype", NEXTLABEL_MOVEIN_EASETYPE));


			// 次回ログイン時の報酬演出ルートのスプライトのスケールを設定しておく
			_sprite_nextInfo.transform.localScale = new Vector3(1, 0.01f, 1);

			// 次回ログイン時の報酬演出ルートのスプライトのスケールの処理を止めて
			iTween.Stop(_sprite_nextInfo.gameObject);

			// 次回ログイン時の報酬演出ルートのスプライトを NEXTLABEL_MOVEIN_SEC かけて
			// NEXTLABEL_MOVEIN_EASETYPE で y軸 だけ 1 に戻す
			iTween.ScaleTo(_sprite_nextInfo.gameObject,
				iTween.Hash("y", 1f, "time", NEXTLABEL_MOVEIN_SEC, "easetype", NEXTLABEL_MOVEIN_EASETYPE));

			// A fifth of the slide-in, 0.5 / 5 = 0.1 s, passes before the sound while the tweens
			// keep running. The whole method takes about 0.1 + 2.0 + 0.3 = 2.4 seconds, and Base
			// waits on all of it.
			yield return new WaitForSeconds(NEXTLABEL_MOVEIN_SEC/5f);

			SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();

			// SE のためだけ
			soundMgr.PlaySe(Se.TYPE.SYS_MAP_CUTIN_TEXT);

			// --- ウェイト ---
			yield return new WaitForSeconds(NEXTLABEL_MOVEWAIT_SEC + NEXTLABEL_MOVEIN_SEC);

			// --- アウト ---
			// tweenAlpha
			TweenAlpha.Begin(_panel_nextInfoRoot.gameObject, NEXTLABEL_MOVEOUT_SEC, 0f);

			// 次回ログイン時の報酬演出ルートの移動処理を止めて
			iTween.Stop(_panel_nextInfoRoot.gameObject);

			// 次回ログイン時の報酬演出ルートを NEXTLABEL_MOVEOUT_SEC かけて
			// NEXTLABEL_MOVEOUT_EASETYPE で NEXTLABEL_POS_FRAMEOUT の位置へ移動する
			iTween.MoveTo(_panel_nextInfoRoot.gameObject,
				iTween.Hash("islocal", true, "x", NEXTLABEL_POS_FRAMEOUT.x, "time", NEXTLABEL_MOVEOUT_SEC,
					"easetype", NEXTLABEL_MOVEOUT_EASETYPE));


			// 次回ログイン時の報酬演出ルートのスプライトのスケールを設定しておく
			_sprite_nextInfo.transform.localScale = Vector3.one;

			// 次回ログイン時の報酬演出ルートのスプライトのスケールの処理を止めて
			iTween.Stop(_sprite_nextInfo.gameObject);

			// 次回ログイン時の報酬演出ルートのスプライトを NEXTLABEL_MOVEOUT_SEC かけて
			// NEXTLABEL_MOVEOUT_EASETYPE で y軸 だけ 0.01 にする
			iTween.ScaleTo(_sprite_nextInfo.gameObject,
				iTween.Hash("y", 0.01f, "time", NEXTLABEL_MOVEOUT_SEC, "easetype", NEXTLABEL_MOVEOUT_EASETYPE));

			// SE のためだけ
			soundMgr.PlaySe(Se.TYPE.SYS_MAP_CUTIN_TEXT);

			// 0.3秒待って
			yield return new WaitForSeconds(NEXTLABEL_MOVEOUT_SEC);

			// 次回ログイン時の報酬演出ルートを非表示にする
			_panel_nextInfoRoot.gameObject.SetActive(false);
		}

		/// <summary>
		/// 次回報酬演出を無効化する.
		/// </summary>
		public void HideNextInfo()
		{
			// Hides the banner and stops its move and scale tweens. Only DisplayNextInfo shows the
			// banner again, and it resets position, alpha and scale first.
			_panel_nextInfoRoot.gameObject.SetActive(false);

			iTween.Stop(_panel_nextInfoRoot.gameObject);
			iTween.Stop(_sprite_nextInfo.gameObject);
		}

		#endregion
	}
}
