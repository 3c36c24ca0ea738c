/*
 * Dragon variant of the class panel. It counts toward a PP total of 7 and changes its display once
 * that total is reached. LoadResources first runs the base hand-count setup, then builds the
 * ClassInfomation_4 panel, whose press toggles an alert. Both the alert text and the countdown
 * depend on whether PpTotal is below 7. SetUpEvent adds a PP-change hook that reruns
 * UpdateAwakeCount. A static novice-setting event, subscribed in the constructor and removed in
 * OnDestroy, switches between a remaining-count display and a progress display.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;
using Wizard.Dialog.Info;
using Wizard.Battle.View.CardPanel.Info;
using System.Collections.Generic;
using Wizard.Dialog;
using Wizard.Battle.View.CardPanel;

namespace Wizard.Battle.UI
{
    /// <summary>
    /// ドラゴンクラス情報UI
    /// </summary>
    public class DragonInfomationUI : ClassInfomationUIBase
    {
        /// <summary>
        /// View that ShowAlert asks about touch state; the alert opens only when IsTouchable
        /// returns true.
        /// </summary>
        private Wizard.Battle.View.IBattlePlayerView _SelfBattlePlayerView = null;

        private UILabel _label1;
        private UILabel _label2;

        private GameObject _chainSprite;
        private UISprite _spritePP;

        /// <summary>
        /// When true, the panel shows progress as "current/7" instead of the remaining count. The
        /// value starts from the tutorial state and then follows the setting event.
        /// </summary>
        private bool isNovice = false;

        public DragonInfomationUI(BattlePlayerBase battlePlayerBase, View.IBattlePlayerView battlePlayerView, int orderCount) : base(battlePlayerBase, orderCount)
        {
            this._SelfBattlePlayerView = battlePlayerView;


            Wizard.Dialog.Setting.SettingBase.OnNoviceSettingChange += OnNoviceChange;
            isNovice = NtFreshManTutorial.GetInstance().IsFreshMan(NtFreshManTutorial.FreshManType.BATTLE_CLASS_TIP);
        }

        public override void ShowInfomation(bool playEffect)
        {
            base.ShowInfomation();
            if (this._infomationUI != null)
            {
                this._infomationUI.SetActive(true);
            }
            UpdateAwakeCount();
        }

        public override void HideInfomation()
        {
            base.HideInfomation();
            // Relies on the deferred step of LoadResources having already created _infomationUI.
            this._infomationUI.SetActive(false);
        }

        // 説明表示
        protected override void ShowAlert()
        {
            if (!(_SelfBattlePlayerView.IsTouchable()))
            {
                return;
            }

            // One alert text is used below a PP total of 7 and another at 7 or more. AlertReset
            // runs before base.ShowAlert, so the popup exists by the time its click handler is
            // set.
            if(ibx.PpTotal < 7)
            {
                AlertReset("Nt_Battle_024");
            }
            else
            { 
            AlertReset("Nt_Battle_038");
            }
            base.ShowAlert();
            _isShowAlert = true;
            if (_alertObject != null)
            {
                // onClick is assigned, not added to, so opening the alert again keeps a single
                // handler.
                UIEventListener.Get(_alertObject).onClick = OnAlertObjectClick;
            }
        }

        // 説明非表示
        protected override void HideAlert()
        {
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
                _isShowAlert = false;
            }
        }

        /// <summary>
        /// 初回Instantiate
        /// </summary>
        /// <param name="parent"> 親 </param>
        /// <param name="isPlayer"> プレイヤーか </param>
        public override VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();
            // The base effect is registered first, so the hand-count widget is built before the
            // class panel when the returned player runs.
            vfx.Register(base.LoadResources(parent, isPlayer));
            vfx.Register(InstantVfx.Create(() =>
            {
                //自分情報UI作成
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/ClassInfomation_4");
                this._infomationUI = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/ClassInfomation_4"));
                this._infomationUI.transform.parent = parent;
                this._infomationUI.transform.localPosition = this.GetClassInfomationPosition(isPlayer);
                // Pressing the panel hides the alert if _isShowAlert is set and shows it
                // otherwise.
                this._infomationUI.GetComponent<WizardUIButton>().onPress.Add(new EventDelegate(() =>
                {
                    if (_isShowAlert)
                    {
                        HideAlert();
                    }
                    else
                    {
                        ShowAlert();
                    }
                }));
                this._label1 = this._infomationUI.transform.Find("Label_1").gameObject.GetComponent<UILabel>();
                this._label2 = this._infomationUI.transform.Find("Label_2").gameObject.GetComponent<UILabel>();

                _label1.text = Data.SystemText.Get("Battle_0438");
                _label1.gameObject.SetActive(true);
                // Until the first UpdateAwakeCount runs, the second label shows the full 7.
                _label2.text = 7.ToString();
                _label2.gameObject.SetActive(true);

                this._chainSprite = _infomationUI.transform.Find("ChainSprite").gameObject;
                _chainSprite.SetActive(true);

                this._spritePP = this._infomationUI.transform.Find("PPSprite").gameObject.GetComponent<UISprite>();
                _spritePP.transform.localPosition = Vector3.left * 28;
                var collider = this._infomationUI.GetComponent<BoxCollider>();
                SetInformationColliderOffset(collider, isPlayer);

                var gameObjects = new List<GameObject>();
                gameObjects.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(gameObjects, true);
                this._infomationUI.SetActive(false);
            }));
            return vfx;
        }

        /// イベント設定
        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            player.OnChangePP += (changePpCount) =>
            {
                UpdateAwakeCount();
            };
        }

        public override void Recovery()
        {
            base.Recovery();
            this._infomationUI.SetActive(false);
            this._infomationUI.SetActive(true);
        }

        /// <summary>
        /// 残り何回で進化できるか更新
        /// </summary>
        private void UpdateAwakeCount()
        {
            if (this._infomationUI != null)
            {
                // Example: with PpTotal 4 in novice mode, the panel shows "4/7", shifted 32 units
                // right, at font size 28, with the PP sprite. Otherwise it shows "3", centred, at
                // font size 36, without the sprite. From 7 on, the count, the PP sprite and the
                // chain are hidden.
                if (ibx.PpTotal < 7)
                {
                    _label1.text = Data.SystemText.Get("Battle_0438");
                    // The first label is dimmed to half alpha while the total is below 7 and
                    // restored to full alpha from 7 on.
                    _label1.alpha = 0.5f;

                    _label1.gameObject.SetActive(true);

                    if (isNovice)
                    {
                        _label2.text = ibx.PpTotal + "/" + 7;
                        _label2.transform.localPosition = Vector3.right * 32;
                        _label2.fontSize = 28;
                    }
                    else
                    {
                        _label2.text = (7 - ibx.PpTotal).ToString();
                        _label2.transform.localPosition = Vector3.zero;
                        _label2.fontSize = 36;
                    }

                    _label2.gameObject.SetActive(true);

                    if (isNovice)
                    {
                        _spritePP.SetActive(true);
                    }
                    else
                    {
                        _spritePP.SetActive(false);
                    }

                    _chainSprite.SetActive(true);
                }
                else
                {
                    _label1.alpha = 1;
                    _label2.gameObject.SetActive(false);
                    _spritePP.SetActive(false);
                    _chainSprite.SetActive(false);
                }
            }
        }

        private void OnAlertObjectClick(GameObject go)
        {
            List<string> info = new List<string>
            {
                Data.SystemText.Get("Nt_Battle_025"),
                Data.SystemText.Get("Nt_Battle_039")
            };
            ShowClassDetailInformation(info);
        }

        private void OnNoviceChange(bool novice)
        {
            // Refreshes at once, so a settings change shows without waiting for the next PP
            // change.
            isNovice = novice;
            UpdateAwakeCount();
        }

        private void OnDestroy()
        {
            // Removes the handler added in the constructor, so the static event no longer refers
            // to this panel.
            Wizard.Dialog.Setting.SettingBase.OnNoviceSettingChange -= this.OnNoviceChange;
        }
    }
}
