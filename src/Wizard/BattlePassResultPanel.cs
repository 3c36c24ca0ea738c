/*
 * Shows the battle pass points earned after a match and animates them onto the level gauge.
 * Initialize fills the row texts and point values, sets up the gauge, makes a tap call Close and
 * hides the panel. SetPointupAnimation then saves the close callback and prepares the particle
 * effects, and its callback fades the panel in and starts the gauge and the staggered row
 * animation. Close waits until the gauge reports its animation complete. It then fades out,
 * releases the loaded effect resources and calls the saved callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
	using static Cute.Toolbox;
	public class BattlePassResultPanel : MonoBehaviour
	{
        [SerializeField]
        private BattlePassGuage _battlePassGuage = null;

		[SerializeField]
		private UIButton _tapTrriger = null;

        [SerializeField]
        private ParticleSystem _lineEfc = null;

        [Header("ラベル")]

        //試合に勝利-----------
        [SerializeField]
        private GameObject _battleWin = null;

		[SerializeField]
		private UILabel _battleWinLabel = null;

		[SerializeField]
		private UILabel _battleWinPointLabel = null;
        //----------------------


        //毎日ログイン達成-----
        [SerializeField]
        private GameObject _missionClear = null;

		[SerializeField]
		private UILabel _missionClearLabel = null;

		[SerializeField]
		private UILabel _missionClearPointLabel = null;
        //---------------------

        //週間ミッション達成---
        [SerializeField]
        private GameObject _battleMissionClear = null;

        [SerializeField]
        private UILabel _battleMissionClearLabel = null;

        [SerializeField]
        private UILabel _battleMissionClearPointLabel = null;
        //---------------------

        //週の獲得制限ptラベル--
        [SerializeField]
        private UILabel _weeklyGetLimitLabel = null;

        [SerializeField]
        private UILabel _weeklyGetLimitPointLabel = null;


        [SerializeField]
        private UIGrid _uiGrid;
        #region 固有定数

        private float GAUGEUP_LABEL_DURATION = 0.5f;
        private float GAUGEUP_LABEL_MOVE_DISTANCE = 50.0f;

        #endregion

        #region 固有変数

        private BattlePassGaugeInfo _battlePassGaugeInfo;
        private List<string> _loadedEffectResources = new List<string>();
        private System.Action _closeAction;
        private bool _isClosePanel;

        #endregion

        #region 初期化処理
        /// <summary>
        /// Must run before SetPointupAnimation, because SetLvupAnimation reads the
        /// _battlePassGaugeInfo stored at the end of this method.
        /// </summary>
        public void Initialize(BattlePassGaugeInfo battlePassGaugeInfo)
        {
            // 連続成長ゲージの設定
            _battlePassGuage.LvUpInitialize(battlePassGaugeInfo);

			// 画面をタップするとパネルを閉じるようにする
			this._tapTrriger.onClick.Add(new EventDelegate(Close));
			// The panel stays hidden until the effect callback in SetPointupAnimation turns it on.
			this.gameObject.SetActive(false);

            //試合に勝利ラベル
            _battleWinLabel.text = Data.SystemText.Get("BattlePass_0014");
            _battleWin.SetActive(false);
            // Each row's point label shows the gain with a leading plus; for example, a
            // BattleResultPoint of 30 gives "+30".
            _battleWinPointLabel.text = "+" + battlePassGaugeInfo.BattleResultPoint.ToString();

            //毎日タップラベル
            _missionClearLabel.text = Data.SystemText.Get("BattlePass_0015");
            _missionClear.SetActive(false);
            _missionClearPointLabel.text = "+" + battlePassGaugeInfo.DailryMissionPoint.ToString();

            //週間ミッションラベル
            _battleMissionClearLabel.text = Data.SystemText.Get("BattlePass_0016");
            _battleMissionClear.SetActive(false);
            _battleMissionClearPointLabel.text = "+" + battlePassGaugeInfo.BattlePassMissionPoint.ToString();

            //週の獲得制限ラベル
            _weeklyGetLimitLabel.text = Data.SystemText.Get("BattlePass_0017");
            // Shows weekly progress against the cap; for example, 120 weekly points with a limit
            // of 500 gives "120/500".
            _weeklyGetLimitPointLabel.text = battlePassGaugeInfo.WeeklyBattlePassPoint.ToString() + "/" + battlePassGaugeInfo.WeeklyLimitPoint.ToString();
            _battlePassGaugeInfo = battlePassGaugeInfo;
        }
        #endregion

        #region 公開関数

        /// <summary>
        /// The closeAction given here is stored and invoked only after Close finishes its fade-out.
        /// </summary>
        public void SetPointupAnimation(System.Action closeAction)
        {
            _closeAction = closeAction;
            List<GameObject> effects = new List<GameObject> { _lineEfc.gameObject, _battlePassGuage.GaugeEfc.gameObject };
            // The resource names returned for the two particle systems are kept, so UnLoadEffect
            // can release them when the panel closes; the panel is revealed only inside the
            // callback.
            _loadedEffectResources.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effects, () =>
            {
                this.gameObject.SetActive(true);
                StartCoroutine(FadeAction(true));
                _lineEfc.gameObject.SetActive(true);
                _lineEfc.Play();
                _battlePassGuage.AddBattlePassPoint();
                StartCoroutine(SetLvupAnimation());
            }, false, false));
        }

        #endregion

        #region コルーチン
        /// <summary>
        /// Reveals only the rows whose point source is non-zero, half a second after the panel
        /// appears.
        /// </summary>
        IEnumerator SetLvupAnimation()
        {
            // Rows with non-zero points are switched on just long enough for the grid to lay them
            // out. They are then switched off again so they can animate in at those positions.
            _battleWin.SetActive(_battlePassGaugeInfo.BattleResultPoint != 0);
            _missionClear.SetActive(_battlePassGaugeInfo.DailryMissionPoint != 0);
            _battleMissionClear.SetActive(_battlePassGaugeInfo.BattlePassMissionPoint != 0);
            _uiGrid.Reposition();
            _battleWin.SetActive(false);
            _missionClear.SetActive(false);
            _battleMissionClear.SetActive(false);
            // This delay gives the fade-in and the gauge start a head start before the rows slide
            // in.
            yield return new WaitForSeconds(0.5f);
            if (_battlePassGaugeInfo.BattleResultPoint != 0)
            {
                _battleWin.SetActive(true);
                TextAnimation(_battleWinLabel.gameObject);
                TextAnimation(_battleWinPointLabel.gameObject);
            }
            if (_battlePassGaugeInfo.DailryMissionPoint != 0)
            {
                _missionClear.SetActive(true);
                TextAnimation(_missionClearLabel.gameObject);
                TextAnimation(_missionClearPointLabel.gameObject);
            }
            if (_battlePassGaugeInfo.BattlePassMissionPoint != 0)
            {
                _battleMissionClear.SetActive(true);
                TextAnimation(_battleMissionClearLabel.gameObject);
                TextAnimation(_battleMissionClearPointLabel.gameObject);
            }
        }
        #endregion


        #region 固有処理
        // 閉じる
        private void Close()
        {
            // Taps are ignored while the gauge is still animating, so the player cannot skip the
            // point-up.
            if (!_battlePassGuage.IsAnimationComplete)
            {
                return;
            }

            // The flag makes the close sequence run at most once, even if more taps arrive during
            // the fade.
            if (_isClosePanel)
            {
                return;
            }

            _isClosePanel = true;
            _lineEfc.Clear();

            // The panel is deactivated and the effects are released only after the fade ends; the
            // caller's callback runs last.
            StartCoroutine(FadeAction(false,
            () =>
            {
                this.gameObject.SetActive(false);
                UnLoadEffect();
                _closeAction();
            }));
        }

        void UnLoadEffect()
        {
            ResourcesManager.RemoveAssetGroup(_loadedEffectResources);
            this._loadedEffectResources.Clear();
        }

        /// <summary>
        /// テキストアニメーション(ゲージアップ時のテキスト表示アニメーション)
        /// </summary>
        void TextAnimation(GameObject label)
        {
            label.SetActive(true);
            // Fades the label to full opacity over GAUGEUP_LABEL_DURATION (0.5 s).
            TweenAlpha.Begin(label.gameObject, GAUGEUP_LABEL_DURATION, 1f);
            // Slides the label in from GAUGEUP_LABEL_MOVE_DISTANCE to its left; for example, a
            // label at local x 100 starts at x 50 and eases out to 100.
            iTween.MoveFrom(label, iTween.Hash(
                "x", label.transform.localPosition.x - GAUGEUP_LABEL_MOVE_DISTANCE,
                "time", 0.5f,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutExpo
            ));
        }

        /// <summary>
        /// フェードイン・フェードアウトアニメーション
        /// </summary>
        public IEnumerator FadeAction(bool isIn, System.Action fadeEndAction = null)
        {
            // Used both for the fade-in (alpha 0 to 1) and for the fade-out (alpha 1 to 0).
            float duration = 0.2f;
            float alphaFrom = isIn ? 0f : 1f;
            float alphaTo = isIn ? 1f : 0f;

            // The zero-duration tween snaps alpha to the start value, so the fade always begins
            // from a known state.
            TweenAlpha.Begin(this.gameObject, 0f, alphaFrom);
            TweenAlpha.Begin(this.gameObject, duration, alphaTo);
            // The wait matches the tween duration, so fadeEndAction runs once the fade has
            // visually finished.
            yield return new WaitForSeconds(duration);
            fadeEndAction.Call();
        }


        #endregion


    }
}
