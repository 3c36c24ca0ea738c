/*
 * Base class for a battle player's class information panel. It owns a hand-count widget, an alert
 * popup built on first use, and the rules for where the class panel sits. LoadResources builds the
 * hand-count widget inside a deferred InstantVfx. SetUpEvent then hooks the player's card events
 * so that each change recounts the hand, and ShowInfomation, HideInfomation and Recovery switch
 * the widget on and off. Subclasses create _infomationUI themselves after calling the base
 * LoadResources, and AlertReset parents the popup under that object, so the class panel must exist
 * before any alert is shown. Layout depends on View.BattlePlayerViewBase.AlwaysShowStatusPanel and
 * on the order number passed to the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using DataTable;
using System;
using Wizard.Battle.Entity;
using Wizard.Battle.View.Vfx;
using View = Wizard.Battle.View;
using Wizard.Dialog.Info;
using Wizard.Battle.View.CardPanel.Info;
using Wizard.Battle.View.CardPanel;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// クラス情報UIの基底クラス
    /// </summary>
    public class ClassInfomationUIBase : IClassInfomationUI
    {
        /// <summary>
        /// Player whose hand is counted. Its IsPlayer side also chooses where the alert and the
        /// activity image are placed. It is set once, in the constructor.
        /// </summary>
        protected readonly BattlePlayerBase ibx;

        protected bool IsSelectNow = false;

        /// 手札カウントの上限値付近で色分けを行うためのボーダー
        private const int HAND_CARD_WARNING_COLOR_BORDER = 7;

        //　手札枚数表示のカラーコード
        protected static readonly Color HAND_COUNT_S = new Color(1f, 1f, 1f, 1f);

        //　手札枚数表示のカラーコード
        protected static readonly Color HAND_COUNT_M = new Color(0.99609375f, 0.80078125f, 0.26953125f, 1);

        //　手札枚数表示のカラーコード
        protected static readonly Color HAND_COUNT_L = new Color(0.83203125f, 0.078125f, 0.078125f, 1);

        /// <summary>
        /// Player-side class panel positions. Order number 1 uses the _1 position and any other
        /// number uses _2, which sits 70 units higher.
        /// </summary>
        protected readonly Vector3 PLAYER_CLASS_INFOMATION_POSITION_1 = new Vector3(100.0f, 100.0f, 0.0f);
        protected readonly Vector3 PLAYER_CLASS_INFOMATION_POSITION_2 = new Vector3(100.0f, 170.0f, 0.0f);
        /// <summary>
        /// The same pair is used when AlwaysShowStatusPanel is on, each 60 units above its normal
        /// counterpart. The enemy's position in that mode is 14 units below its normal one.
        /// </summary>
        readonly Vector3 EVENT_PLAYER_CLASS_INFORMATION_POSITION_1 = new Vector3(100.0f, 160.0f, 0.0f);
        readonly Vector3 EVENT_PLAYER_CLASS_INFORMATION_POSITION_2 = new Vector3(100.0f, 230.0f, 0.0f);
        readonly Vector3 EVENT_ENEMY_CLASS_INFORMATION_POSITION = new Vector3(-170.0f, -120.0f, 0.0f);

        /// <summary>
        /// Vertical centre offsets for the panel's BoxCollider, applied by
        /// SetInformationColliderOffset. They shift the player's collider down by 10 units and the
        /// enemy's up by 10 units.
        /// </summary>
        readonly float ENEMY_COLLIDER_OFFSET = 10.0f;
        readonly float PLAYER_COLLIDER_OFFSET = -10.0f;

        // アクティビティ画像の座標
        protected static readonly Vector3 TEX_ACTIVITY_BOTTOM = new Vector3(0f, 140f, 0f);
        /// <summary>
        /// The player side uses BOTTOM and the enemy side uses TOP; UpdateHandCardCount chooses
        /// between them.
        /// </summary>
        protected static readonly Vector3 TEX_ACTIVITY_TOP = new Vector3(150f, 0f, 0f);

        // プレイヤー側の手札カウント座標
        protected readonly Vector3 PLAYER_HANDCOUNT_POSITION = new Vector3(100.0f, 40.0f, 0.0f);
        // 敵側の手札カウント座標
        protected readonly Vector3 ENEMY_HANDCOUNT_POSITION = new Vector3(-170.0f, -40.0f, 0.0f);
        // 敵側のクラス情報部分の座標
        protected readonly Vector3 ENEMY_CLASS_INFORMATION_POSITION = new Vector3(-170.0f, -106.0f, 0.0f);

        /// <summary>
        /// Text put in the hand-count label when the widget is created, before any event has
        /// reported a real count.
        /// </summary>
        protected readonly int FIRST_HAND_COUNT = 3;
        // Alertのポップアップ位置
        protected readonly Vector3 PLAYER_ALERT_POSITION = new Vector3(155.0f, 65.0f, 0.0f);
        // Alertのポップアップ位置
        protected readonly Vector3 ENEMY_ALERT_POSITION = new Vector3(-155.0f, -65.0f, 0.0f);
        // Alertのラベル位置
        protected readonly Vector3 PLAYER_ALERT_LABEL_POSITION = new Vector3(-0f, 0f, 0f);
        // Alertのラベル位置
        protected readonly Vector3 ENEMY_ALERT_LABEL_POSITION = new Vector3(0f, 0f, 0f);
        // アラートのポップアップサイズ
        protected readonly Vector2 ALERT_SIZE = new Vector2(505.0f, 60.0f);
        // アラートのラベルサイズ
        protected readonly Vector2 ALERT_LABEL_SIZE = new Vector2(462.0f, 28.0f);

        /// クラス情報のUIの親のGameObject
        protected GameObject _infomationUI = null;
        /// アラート用のUI
        protected GameObject _alertObject = null;
        /// アラート用のラベル
        protected UILabel _alertlabel = null;
        /// アラート用のアイコン
        protected UISprite _alertSprite = null;

        /// 手札カウントのUIの親のGameObject
        protected GameObject _handCount = null;
        /// 手札カウントのラベル
        protected UILabel _handCountLabel = null;
        /// 手札カウントの背後の絵
        protected UISprite _handCountIcon = null;

        /// 情報ボタン
        protected WizardUIButton _informationButton = null;

        /// <summary>
        /// Order number from the constructor. A value of 1 picks the first player position, and a
        /// value of 2 or more makes LoadResources skip building the hand-count widget.
        /// </summary>
        protected int _orderNum = 0;

        /// <summary>
        /// True while the alert popup is shown. Subclasses set it in ShowAlert and HideAlert, and
        /// their press handler reads it to choose between showing and hiding.
        /// </summary>
        public bool _isShowAlert = false;

        /// <summary>
        /// Held false for a short delay after each ShowAlert, then set true by a delayed callback.
        /// </summary>
        public bool _allowClose = false;

        /// <summary>
        /// Image inside the hand-count prefab. It is shown only in rank battles, and only when an
        /// activity image name is set.
        /// </summary>
        private UITexture TextureActivity = null;

        public virtual GameObject GetInfomationUI()
        {
            return _infomationUI;
        }
        public ClassInfomationUIBase(BattlePlayerBase battlePlayerBase, int orderNum)
        {
            this.ibx = battlePlayerBase;
            this._orderNum = orderNum;
        }
        // クラス情報を表示する
        public virtual void ShowInfomation(bool playEffect = true)
        {
            // The count is refreshed before the widget is shown, so it never appears with a stale
            // number. In always-show mode the widget stays hidden.
            UpdateHandCardCount(ibx);
            if (!View.BattlePlayerViewBase.AlwaysShowStatusPanel && this._handCount != null)
            {
                _handCount.SetActive(true);
            }
        }

        // クラス情報を隠す
        public virtual void HideInfomation()
        {
            // The widget is null until the deferred step of LoadResources has run. For order
            // numbers of 2 or more it stays null.
            if (this._handCount != null)
            {
                this._handCount.SetActive(false);
            }
        }

        public virtual void HideOtherInfomation()
        {
            // The base HideAlert is empty, so the real hiding comes from the subclass overrides.
            HideAlert();
        }

        public void UpdateStatusPanelOnBattle(bool isPlayer)
        {
            // Repositioning runs first, so the class panel still moves when the hand-count widget
            // is missing and the method returns early.
            this.SetClassInformationUiPosition(isPlayer);

            if (this._handCount == null)
            {
                return;
            }

            // In always-show mode the hand count is hidden rather than refreshed.
            if (View.BattlePlayerViewBase.AlwaysShowStatusPanel)
            {
                _handCount.SetActive(false);
                return;
            }

            this.UpdateHandCardCount(ibx);

            _handCount.SetActive(true);

        }

        public void SetClassInformationUiPosition(bool isPlayer)
        {
            if (this._infomationUI == null)
            {
                return;
            }

            this._infomationUI.transform.localPosition = this.GetClassInfomationPosition(isPlayer);
        }

        /// <summary>
        /// Example: with AlwaysShowStatusPanel off, isPlayer true and order number 2 give
        /// (100,170,0); with it on, the same call gives (100,230,0). The enemy side ignores the
        /// order number.
        /// </summary>
        protected Vector3 GetClassInfomationPosition(bool isPlayer)
        {
            if (View.BattlePlayerViewBase.AlwaysShowStatusPanel)
            {
                if (isPlayer)
                {
                    return this._orderNum == 1 ? EVENT_PLAYER_CLASS_INFORMATION_POSITION_1 : EVENT_PLAYER_CLASS_INFORMATION_POSITION_2;
                }

                return EVENT_ENEMY_CLASS_INFORMATION_POSITION;
            }

            if (isPlayer)
            {
                return this._orderNum == 1 ? PLAYER_CLASS_INFOMATION_POSITION_1 : PLAYER_CLASS_INFOMATION_POSITION_2;
            }

            return ENEMY_CLASS_INFORMATION_POSITION;
        }

        protected void SetInformationColliderOffset(BoxCollider collider, bool isPlayer)
        {
            // Only the y of the collider centre is set; x and z become zero.
            collider.center = (isPlayer == true) ? Vector3.up * PLAYER_COLLIDER_OFFSET : Vector3.up * ENEMY_COLLIDER_OFFSET;
        }

        // 説明表示
        protected virtual void ShowAlert()
        {
            // _allowClose is lowered first and raised by a callback passed to Timer.DelayMethod
            // with 0.1, run as a coroutine on the UIManager instance. Readers therefore see false
            // just after the alert opens.
            _allowClose = false;
            UIManager.GetInstance().StartCoroutine(Timer.DelayMethod(0.1f, () =>
            {
                _allowClose = true;
            }));
        }

        // 説明非表示
        protected virtual void HideAlert()
        {
        }

        // アラート作成
        protected void AlertReset(string text)
        {
            // The popup is built once and then reused. LoadResources clears this reference, so the
            // next call after a reload builds a new one. Its parent is GetInfomationUI(), so
            // _infomationUI must already exist.
            if (_alertObject == null)
            {
                _alertObject = NGUITools.AddChild(GetInfomationUI(), GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/ClassInfomationAlert"));
                _alertObject.layer = LayerMask.NameToLayer("Loading");
                _alertlabel = _alertObject.transform.Find("Label").GetComponent<UILabel>();
                _alertSprite = _alertObject.transform.GetComponent<UISprite>();

                // If the prefab has a collider, it is sized to the popup's width and height, with
                // a depth of 1.
                var collider = _alertObject.transform.GetComponent<BoxCollider>();
                if (collider != null)
                {
                    collider.size = new Vector3(ALERT_SIZE.x, ALERT_SIZE.y, 1);
                }

            }
            // Every call reapplies position, size and text, so one popup serves every message. The
            // text argument is a SystemText key, not display text.
            _alertObject.SetActive(true);
            _alertObject.transform.localPosition = ibx.IsPlayer ? PLAYER_ALERT_POSITION : ENEMY_ALERT_POSITION;
            _alertSprite.width = (int)ALERT_SIZE.x;
            _alertSprite.height = (int)ALERT_SIZE.y;
            _alertlabel.pivot = ibx.IsPlayer ? UIWidget.Pivot.Center : UIWidget.Pivot.Center;
            _alertlabel.transform.localPosition = ibx.IsPlayer ? PLAYER_ALERT_LABEL_POSITION : ENEMY_ALERT_LABEL_POSITION;
            _alertlabel.width = (int)ALERT_LABEL_SIZE.x;
            _alertlabel.height = (int)ALERT_LABEL_SIZE.y;
            _alertlabel.text = Data.SystemText.Get(text);
            // ShrinkContent scales long text down to fit the 462 by 28 label instead of growing
            // the label.
            _alertlabel.overflowMethod = UILabel.Overflow.ShrinkContent;
            // The label's depth is one above the sprite's, so the text draws over its background.
            _alertSprite.depth = 30;
            _alertlabel.depth = 31;
        }

        /// 初期時リソースのロード
        public virtual VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            // Order numbers of 2 and above get an empty effect. This leaves _handCount null, so
            // every hand-count method in this class does nothing for them.
            if (_orderNum >= 2)
            {
                return NullVfx.GetInstance();
            }

            // All setup is wrapped in an InstantVfx, so nothing is built until the returned effect
            // runs. Each prefab is loaded before Get is asked for it.
            return InstantVfx.Create(() =>
            {
                // 手札カウント読み込み
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/HandCount");
                // アラート読み込み
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/ClassInfomationAlert");
                _alertObject = null;
                //手札カウント作成
                this._handCount = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/HandCount"));
                this._handCount.transform.localPosition = isPlayer ? PLAYER_HANDCOUNT_POSITION : ENEMY_HANDCOUNT_POSITION;
                this._handCountLabel = this._handCount.transform.Find("Label").gameObject.GetComponent<UILabel>();
                this._handCountIcon = this._handCount.transform.Find("Icon").gameObject.GetComponent<UISprite>();
                this._handCountLabel.text = FIRST_HAND_COUNT.ToString();
                // Children are looked up by name, so the HandCount prefab must contain Label, Icon
                // and TextureActivity children.
                this.TextureActivity = this._handCount.transform.Find("TextureActivity").gameObject.GetComponent<UITexture>();

                var gameObjects = new List<GameObject>();
                gameObjects.Add(_handCount);
                // The atlas is attached while the widget is still active. The widget is then
                // hidden until ShowInfomation, UpdateStatusPanelOnBattle or Recovery turns it on.
                UIManager.GetInstance().AttachAtlas(gameObjects, true);
                _handCount.SetActive(false);
            });
        }

        /// イベント設定
        public virtual void SetUpEvent(BattlePlayerBase player)
        {
            // Playing a card, adding to the hand, banishing a card and sending one to the cemetery
            // each end with a recount, so the label follows every hand change these events report.
            player.OnAddPlayCardAfterEvent += () =>
            {
                UpdateHandCardCount(player);
            };

            player.OnAddHandCardAfterEvent += () =>
            {
                UpdateHandCardCount(player);
            };

            player.OnAddBanishAfterEvent += (card) =>
            {
                UpdateHandCardCount(player);
            };

            player.OnAddCemeteryAfterEvent += () =>
            {
                UpdateHandCardCount(player);
                // The cemetery event's handler must return an effect; the empty effect adds
                // nothing to play.
                return NullVfx.GetInstance();
            };
        }

        public virtual void Recovery()
        {
            if (this._handCount == null)
            {
                return;
            }
            // The widget is turned off first and then on again only when the status panel is not
            // always shown, so afterwards its visibility matches the current mode.
            this._handCount.SetActive(false);
            if (!View.BattlePlayerViewBase.AlwaysShowStatusPanel)
            {
                this._handCount.SetActive(true);
            }
        }

        /// <summary>
        /// Example: a count of 6 gives S, and 7 or 8 gives M. A count of 9 gives L. A count of 10
        /// or more, or any negative count, falls back to S, because only 7 to 9 are matched.
        /// </summary>
        public static Color GetHandCardCountColor(int handCardCount)
        {
            if (HAND_CARD_WARNING_COLOR_BORDER <= handCardCount && handCardCount < 9)
            {
                return HAND_COUNT_M;
            }
            else if (handCardCount == 9)
            {
                return HAND_COUNT_L;
            }

            return HAND_COUNT_S;
        }

        /// <summary>
        /// 手札の枚数を更新する
        /// </summary>
        /// <param name="battlePlayer"></param>
        private void UpdateHandCardCount(BattlePlayerBase battlePlayer)
        {
            if (this._handCount != null)
            {
                this._handCountLabel.text = battlePlayer.HandCardList.Count.ToString();
                Color handCountColor = GetHandCardCountColor(battlePlayer.HandCardList.Count);
                _handCountLabel.color = handCountColor;
                _handCountIcon.color = handCountColor;

                NtActivityManager activityManager = NtActivityManager.GetInstance();
                DataMgr.BattleType battleType = GameMgr.GetIns().GetDataMgr().m_BattleType;
                // The image choice and its position follow ibx.IsPlayer, not the battlePlayer
                // argument. The banner shows only when RankBattleMyImg is non-empty and the battle
                // type is RankBattle.
                if (!string.IsNullOrEmpty(activityManager.RankBattleMyImg) && battleType == DataMgr.BattleType.RankBattle)
                {
                    TextureActivity.SetActive(true);
                    string assetName = ibx.IsPlayer ? activityManager.RankBattleMyImg : activityManager.RankBattleEnemyImg;
                    // The texture is loaded through Cute.Toolbox.ResourcesManager from the
                    // NtActivity asset path. A result that is not a Texture becomes null under the
                    // as cast.
                    TextureActivity.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetName, Cute.ResourcesManager.AssetLoadPathType.NtActivity, true), true, false) as Texture;
                    TextureActivity.transform.localPosition = ibx.IsPlayer ? TEX_ACTIVITY_BOTTOM : TEX_ACTIVITY_TOP;
                }
                else
                {
                    TextureActivity.SetActive(false);
                }
            }
        }

        /// 詳細を開くための演出中か
        public void SetIsSelect(bool flg)
        {
            this.IsSelectNow = flg;
        }

        //プレイヤータッチ時のセット用
        public void SetTouchable(bool flag)
        {
            if (_informationButton != null)
            {

                // Does nothing while no information button is assigned.
                _informationButton.isEnabled = flag;
            }
        }

        public void HideAlertExternal()
        {
            HideAlert();
        }

        public void ShowClassDetailInformation(List<string> info)
        {
            // Callers pass lines already looked up with Data.SystemText.Get, while the first
            // argument here is a key.
            View.BattlePlayerView.CreateInfoPanel("Nt_Battle_035", info, null);
        }
    }
}
