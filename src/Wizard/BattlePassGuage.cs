/*
 * Plays the battle pass level-up animation on a gauge, or shows a static gauge through Initialize.
 * LvUpInitialize draws the state before the points were added, and AddBattlePassPoint then waits
 * half a second and fills the gauge through iTween, which calls StartBattlePassPoint,
 * UpdateBattlePassPoint and the named completion method by name. Each fill to 1 ends in LvUp,
 * which raises the shown level and starts either another full fill from 0 or a final fill to the
 * current value that ends in LvupComplete. IsAnimationComplete turns true shortly after the last
 * stage.
 */
using System.Collections;
using UnityEngine;

namespace Wizard
{

    /// <summary>
    /// バトルパス用のゲージ
    /// </summary>

    public class BattlePassGuage : MonoBehaviour
    {
        /// <summary>
        /// ゲージの増加アニメーション時間
        /// </summary>
        const float GAUGEUP_DURATION = 0.3f;

        /// <summary>
        /// ゲージの増加アニメーション開始までの遅延の基準値
        /// </summary>
        const float GAUGEUP_DELAY = 1f;

        /// <summary>
        /// ゲージのサイズ倍率
        /// </summary>
        const float GAUGE_SIZE = 1.15f;

        /// <summary>
        /// ゲージの増加アニメーションで音を鳴らす回数
        /// </summary>
        const int GAUGEUP_SE_CNT = 6;

        [SerializeField]
        public ParticleSystem GaugeEfc;

        [SerializeField]
        UIGauge _uIGauge;

        /// <summary>
        /// ネクストレベルに必要なポイント数表記
        /// </summary>
        [SerializeField]
        UILabel _nextLevelTitleLabel;

        /// <summary>
        /// ネクストレベルに必要なポイント数の値
        /// </summary>
        [SerializeField]
        UILabel _nextLevelPoint;

        [SerializeField]
        UILabel _level;

        [SerializeField]
        UISprite _battlePassIcon;

        BattlePassGaugeInfo _battlePassGaugeInfo;

        /// <summary>
        /// Callers can poll this flag; it is set only at the end of LvupComplete's coroutine and is
        /// not reset in this class.
        /// </summary>
        public bool IsAnimationComplete { get; private set; } = false;

        public void Initialize(BattlePassGaugeInfo battlePassGaugeInfo)
        {
            _uIGauge.Value = battlePassGaugeInfo.CurrentGaugeValue();
            _nextLevelTitleLabel.text = Data.SystemText.Get("BattlePass_0009");
            _nextLevelPoint.text = battlePassGaugeInfo.NextLevelRequiredPoint.ToString();
            _level.text = battlePassGaugeInfo.CurrentLevel.ToString();
        }

        /// <summary>
        /// バトルパス表示演出用
        /// </summary>
        public void LvUpInitialize(BattlePassGaugeInfo battlePassGaugeInfo)
        {
            // This must run before AddBattlePassPoint, which reads the stored info.
            _battlePassGaugeInfo = battlePassGaugeInfo;

            _battlePassIcon.spriteName = battlePassGaugeInfo.IsPremium ? "icon_battlepass_premium" : "icon_battlepass_normal";

            _uIGauge.Value = battlePassGaugeInfo.BeforeGaugeValue;
            _nextLevelTitleLabel.text = Data.SystemText.Get("BattlePass_0009");

            // Seeds the remaining-point counter from the level before the gain.
            _nowNextLevelPoint = battlePassGaugeInfo.BeforeLevelNextLevelRequiredPoint;

            _nextLevelPoint.text = _nowNextLevelPoint.ToString();
            _level.text = battlePassGaugeInfo.BeforeCurrentLevel.ToString();
        }

        /// <summary>
        /// ゲージが上がる演出
        /// </summary>
        public void AddBattlePassPoint()
        {
            // _nowLevel tracks the level being animated; it starts from the level before the gain
            // and rises once per LvUp.
            _nowLevel = _battlePassGaugeInfo.BeforeCurrentLevel;

            StartCoroutine(AddBattlePassPointCor());
        }

        IEnumerator AddBattlePassPointCor()
        {
            //少し溜める
            yield return (new WaitForSeconds(0.5f));

            //レベルが上がるなら
            if (_battlePassGaugeInfo.IsLevelChange)
            {
                // Fills the rest of the bar, and iTween calls LvUp when the fill ends.
                SetGaugeAniamtion(_uIGauge.Value, 1, "LvUp");
            }
            //レベルが同じなら
            else
            {
                SetGaugeAniamtion(_uIGauge.Value, _battlePassGaugeInfo.CurrentGaugeValue(), "LvupComplete");
            }
        }

        int _nowLevel;
        void LvUp()
        {
            _nowLevel++;
            _level.text = (_nowLevel).ToString();

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_LEVELUP);
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_LVUP_1, _battlePassIcon.transform.position).gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"), true);

            var effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_RESULT_GAUGE_2, _uIGauge.GetTransformGaugeStartEdge().position);

            if (effect != null)
            {
                effect.transform.localScale = Vector3.one * GAUGE_SIZE;
                effect.gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"), true);
            }

            //レベルが最大に達していれば終了
            if (_nowLevel == BattlePassUtility.BattlePassMaxLevel)
            {
                LvupComplete();
                return;
            }

            // Each whole level still to gain needs another full fill. Going from level 3 to 5, for
            // example, runs a fill to 1, LvUp to 4, a fill from 0 to 1, LvUp to 5, then a fill
            // from 0 to the current value.
            if (_nowLevel < _battlePassGaugeInfo.CurrentLevel)
            {
                SetGaugeAniamtion(0f, 1, "LvUp");
            }
            else
            {
                SetGaugeAniamtion(0f, _battlePassGaugeInfo.CurrentGaugeValue(), "LvupComplete");
            }
        }

        void SetGaugeAniamtion(float from, float to, string oncomp = "")
        {
            // The iTween callbacks are method names resolved on this GameObject. The delay is 1 *
            // 0.1 = 0.1 seconds, and each fill takes 0.3 seconds with ease-out.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", from, "to", to, "time", GAUGEUP_DURATION, "delay", GAUGEUP_DELAY * 0.1f, "onstart", "StartBattlePassPoint", "onupdate", "UpdateBattlePassPoint", "oncomplete", oncomp, "easetype", iTween.EaseType.easeOutQuad));
        }

        void StartBattlePassPoint()
        {
            PlayGaugeUpSE();
            GaugeEfc.gameObject.SetActive(true);
            GaugeEfc.Play();
        }

        void PlayGaugeUpSE()
        {
            StartCoroutine(GaugeUpSECoroutine());
        }

        IEnumerator GaugeUpSECoroutine()
        {
            // Six sound effects are spread over the 0.3-second fill, one every 0.05 seconds.
            for (int i = 0; i < GAUGEUP_SE_CNT; i++)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_RESULT_GAUGEUP);
                yield return new WaitForSeconds(GAUGEUP_DURATION / GAUGEUP_SE_CNT);
            }
            yield break;
        }

        int _nowNextLevelPoint;
        void UpdateBattlePassPoint(float num)
        {
            _uIGauge.Value = num;
            var nextLevelPoint = BattlePassUtility.NextLevelRequiredPoint(_nowLevel);
            // The points left to the next level shrink as the bar fills: with 1000 points required
            // and num at 0.35, the label shows 1000 - 350 = 650.
            _nowNextLevelPoint = nextLevelPoint - (int)(nextLevelPoint * num);
            _nextLevelPoint.text = (_nowNextLevelPoint).ToString();
        }

        void CompleteBattlePassPoint()
        {
            GaugeEfc.Stop();
        }

        void LvupComplete()
        {
            // The final label uses NextLevelRequiredPoint from the info, not the last interpolated
            // value.
            _nextLevelPoint.text = (_battlePassGaugeInfo.NextLevelRequiredPoint).ToString();

            StartCoroutine(SetLvupCompletAnimation());
        }

        IEnumerator SetLvupCompletAnimation()
        {
            // A 0.1-second pause comes before the gauge particle stops and completion is reported.
            yield return new WaitForSeconds(0.1f);

            CompleteBattlePassPoint();

            IsAnimationComplete = true;
        }
    }
}
