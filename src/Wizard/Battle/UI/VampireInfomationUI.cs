/*
 * Drives the vampire class information panel. LoadResources builds the panel from the
 * ClassInfomation_6 prefab as a deferred step after the base resources. SetUpEvent hooks the class
 * card's berserk-check and combat-modifier events. Each redraw goes through UpdateRevengeCount,
 * which compares the class life with 10 and reads the force-berserk flag to decide what the
 * labels, chain and HP gauge show. A novice flag switches between two life formats; it is read
 * when the panel is shown and kept current by a settings event. Pressing the panel toggles an
 * alert, and clicking the alert opens a detail text list.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View.Vfx;
using System.Linq;
using Wizard.Battle;
using Wizard.Battle.Presenter;
using Wizard.Dialog.Setting;
using Cute;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// ヴァンパイアのクラスインフォメーション
    /// </summary>
    public class VampireInfomationUI : ClassInfomationUIBase
    {
        private int _classLife;

        /// <summary>
        /// バトルプレイヤービュー
        /// </summary>
        private Battle.View.IBattlePlayerView _SelfBattlePlayerView;

        /// <summary>
        /// ForceBerserkラベル
        /// </summary>
        UILabel _label1;

        /// <summary>
        /// ライフラベル
        /// </summary>
        UILabel _label2;

        /// <summary>
        /// HPゲージ
        /// </summary>
        UISprite _spriteHP;

        /// <summary>
        /// 鎖画像
        /// </summary>
        GameObject _chainSprite;

        /// <summary>
        /// Novice display mode. When true, the life label reads as a fraction of 10 and the HP
        /// gauge is shown. It is set in ShowInfomation and by OnNoviceChange.
        /// </summary>
        bool isNovice;

        public override void ShowInfomation(bool playEffect)
        {

            // The base always receives true here, whatever playEffect the caller passed.
            base.ShowInfomation(true);

            if (_infomationUI != null)
            {
                _infomationUI.SetActive(true);
            }
            // Removing the handler before adding it stops repeated ShowInfomation calls from
            // subscribing OnNoviceChange more than once. OnDestroy removes it again.
            SettingBase.OnNoviceSettingChange -= OnNoviceChange;
            SettingBase.OnNoviceSettingChange += OnNoviceChange;
            // The flag is read before the redraw below, so the first render already uses the right
            // life format.
            isNovice = NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.BATTLE_CLASS_TIP);
            // Passing false means no force-berserk effect is built on this redraw; only the layout
            // changes.
            UpdateRevengeCount(false);
        }

        //情報欄を非表示
        public override void HideInfomation()
        {
            base.HideInfomation();

            _infomationUI.SetActive(false);
        }

        //アラートを表示
        protected override void ShowAlert()
        {
            // No alert is shown while the player view cannot be touched.
            if (!_SelfBattlePlayerView.IsTouchable())
            {
                return;
            }

            // The alert text follows the same threshold as the panel: one message when life is
            // above 10, another at 10 or below.
            if (ibx.Class.Life > 10)
            {
                AlertReset("Nt_Battle_037");
            }
            else
            {
                AlertReset("Nt_Battle_028");
            }

            base.ShowAlert();

            // This is recorded after the base shows the alert, so the panel's press handler knows
            // to hide it on the next press.
            _isShowAlert = true;

            if (_alertObject != null)
            {
                // Assigning onClick replaces any earlier handler, so showing the alert repeatedly
                // leaves a single click handler.
                UIEventListener.Get(_alertObject).onClick = OnAlertObjectClick;
            }
        }

        //アラートを非表示にする。
        protected override void HideAlert()
        {
            // The flag is cleared only when an alert object exists; without one, _isShowAlert
            // keeps its value.
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
                _isShowAlert = false;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="player">バトル上のプレイヤー</param>
        /// <param name="battlePlayerView">プレイヤービュー</param>
        /// <param name="orderCount">プレイヤーナンバー</param>
        public VampireInfomationUI(BattlePlayerBase player, View.IBattlePlayerView battlePlayerView, int orderCount)
            : base(player, orderCount)
        {
            // Kept for the touchability check in ShowAlert.
            _SelfBattlePlayerView = battlePlayerView;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="parent">親オブジェクト</param>
        /// <param name="isPlayer">プレイヤーかどうか</param>
        public override VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            // The base resources are registered first, so the panel-building step below runs after
            // them in sequence.
            var player = SequentialVfxPlayer.Create();
            player.Register(base.LoadResources(parent, isPlayer));
            // The panel is built inside an InstantVfx, so it is created when the sequence plays,
            // not when LoadResources is called. _infomationUI stays null until then, which is why
            // ShowInfomation and UpdateRevengeCount check it.
            player.Register(InstantVfx.Create(() =>
            {
                //プレハブ読み込み、インフォメーションのUI生成
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/ClassInfomation_6");

                //インフォメーションの生成
                _infomationUI = NGUITools.AddChild(parent.gameObject,
                    GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/ClassInfomation_6"));

                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);

                //タッチされたらアラートの表示を切り替える
                _infomationUI.GetComponent<WizardUIButton>()
                    .onPress.Add(new EventDelegate(() =>
                        {
                            // A press toggles the alert: a shown alert is hidden; otherwise
                            // ShowAlert runs, and it may still return early if the view is not
                            // touchable.
                            if (_isShowAlert)
                            {
                                HideAlert();
                                return;
                            }

                            ShowAlert();
                        }));

                //ForceBerserkラベル
                _label1 = _infomationUI.transform.Find("Label_1").gameObject.GetComponent<UILabel>();
                // Label_1 gets the same system text again whenever the life branch of
                // UpdateRevengeCount shows it.
                _label1.text = Data.SystemText.Get("Battle_0440");

                //ライフラベル
                _label2 = _infomationUI.transform.Find("Label_2").gameObject.GetComponent<UILabel>();
                _chainSprite = _infomationUI.transform.Find("ChainSprite").gameObject;

                //HPゲージの生成
                _spriteHP = _infomationUI.transform.Find("HealthSprite").gameObject.GetComponent<UISprite>();
                // FirstOrDefault leaves the atlas null if no atlas named BattleLang is in the
                // list.
                _spriteHP.atlas = UIManager.GetInstance().GetAtlasList()
                    .FirstOrDefault(s => s.name == "BattleLang");
                // The gauge sits 36 units left of the panel origin.
                _spriteHP.transform.localPosition = Vector3.left * 36;

                //アトラスの設定
                List<GameObject> list = new List<GameObject>();
                list.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(list);

                BoxCollider collider = _infomationUI.GetComponent<BoxCollider>();
                SetInformationColliderOffset(collider, isPlayer);
                _infomationUI.SetActive(false); // プレイ開始時には非表示
            }));

            return player;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);

            // The cast requires the player's class card to be a ClassBattleCardBase; any other
            // type throws InvalidCastException here.
            var battleCardBase = (ClassBattleCardBase)player.Class;
            // Both events pass their bool straight to UpdateRevengeCount, which uses it to decide
            // whether to build the force-berserk effect.
            battleCardBase.OnBerserkCheck += isNowForceVerserk => UpdateRevengeCount(isNowForceVerserk);

            battleCardBase.SkillApplyInformation.OnGiveCombatValueModifire += isNowForceVerserk => UpdateRevengeCount(isNowForceVerserk);
        }

        public override void Recovery()
        {
            base.Recovery();
            // Deactivating and then reactivating the panel makes Unity run its components' disable
            // and enable callbacks.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }

        //リベンジカウントを更新する。
        private VfxBase UpdateRevengeCount(bool isNowForceVerserk)
        {
            VfxBase effectVfx = NullVfx.GetInstance(); // 戻り値が必要だが、ここでは何も演出はやらん

            if (_infomationUI != null)
            {
                // The effect is built only when the class is in force berserk and the caller's
                // flag is also true. ShowInfomation and OnNoviceChange pass false, so they never
                // build it.
                if (ibx.Class.SkillApplyInformation.IsForceBerserk 
                    & isNowForceVerserk) // ForceBerserk時の再生
                {
                    effectVfx = new LoadAndPlayEffectVfx("stt_act_forceberserk_1", "se_stt_act_forceberserk_1", _infomationUI.gameObject.transform, 0);
                }

                // Example with life 14 and no force berserk. In novice mode the label reads 14/10
                // at size 28, shifted 28 right, with the HP gauge shown. Otherwise it reads 4 at
                // size 36, centred, with the gauge hidden. The chain is shown in both cases.
                if (ibx.Class.Life > 10 && !ibx.Class.SkillApplyInformation.IsForceBerserk)
                {
                    _label1.text = Data.SystemText.Get("Battle_0440");
                    _label1.gameObject.SetActive(true);
                    if (isNovice)
                    {
                        _label2.text = ibx.Class.Life.ToString() + "/" + 10.ToString();
                        _label2.fontSize = 28;
                        _label2.transform.localPosition = Vector3.right * 28;
                    }
                    else
                    {
                        _label2.text = (ibx.Class.Life - 10).ToString();
                        _label2.fontSize = 36;
                        _label2.transform.localPosition = Vector3.zero;
                    }
                    _label2.gameObject.SetActive(true);
                    if (isNovice)
                    {
                        MonoUtils.SetActive(this._spriteHP, true);
                    }
                    else
                    {
                        MonoUtils.SetActive(this._spriteHP, false);
                    }
                    _chainSprite.SetActive(true);
                }
                else if (ibx.Class.Life <= 10 || ibx.Class.SkillApplyInformation.IsForceBerserk)
                {
                    _label2.gameObject.SetActive(false);
                    _chainSprite.SetActive(false);
                    MonoUtils.SetActive(this._spriteHP, false);
                }
            }

            // Callers get the NullVfx instance unless the force-berserk effect was built above.
            return effectVfx;
        }

        //アラートをクリックした。
        private void OnAlertObjectClick(GameObject go)
        {
            // The detail view receives these two system texts in this order.
            List<string> textList = new List<string>() {
                    Data.SystemText.Get("Nt_Battle_029"),
                    Data.SystemText.Get("Nt_Battle_041"),
                };

            ShowClassDetailInformation(textList);
        }

        private void OnNoviceChange(bool novice)
        {
            // Updating the flag and redrawing at once lets a settings change take effect while the
            // panel is shown.
            isNovice = novice;
            UpdateRevengeCount(false);
        }

        void OnDestroy()
        {
            // Removes the handler added in ShowInfomation, so the settings event no longer refers
            // to this instance.
            SettingBase.OnNoviceSettingChange -= OnNoviceChange;
        }
    }
}
