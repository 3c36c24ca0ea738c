/*
 * Elf variant of the class panel, showing how many cards the player has played this turn.
 * LoadResources runs the base hand-count setup and then builds the ClassInfomation_1 panel.
 * Pressing that panel toggles an alert, and clicking the alert opens a two-line detail panel.
 * SetUpEvent adds three hooks that copy TurnPlayCardCount into the label: after a card play, after
 * a spell play and when turn end finishes.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Wizard.Battle.Entity;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.UI
{
    /// エルフクラス情報UI
    public class ElfInfomationUI : ClassInfomationUIBase
    {
        /// <summary>
        /// Shows the player's TurnPlayCardCount; UpdatePlayCount writes it.
        /// </summary>
        private UILabel _playCountLabel;
        private ObscuredInt _lastPlayCount = 0;

        /// <summary>
        /// View that ShowAlert asks about touch state; the alert opens only when IsTouchable
        /// returns true.
        /// </summary>
        private IBattlePlayerView _SelfBattlePlayerView = null;
        public ElfInfomationUI(BattlePlayerBase battlePlayerBase, View.IBattlePlayerView battlePlayerView, int orderCount) : base(battlePlayerBase, orderCount)
        {
            this._SelfBattlePlayerView = battlePlayerView;
        }

        public override void ShowInfomation(bool playEffect)
        {
            base.ShowInfomation();
            // The play count is refreshed before the panel is shown.
            UpdatePlayCount(ibx);
            if (this._infomationUI != null)
            {
                this._infomationUI.SetActive(true);
            }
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
            // _allowClose is lowered before AlertReset builds or reuses the popup. onClick is
            // assigned afterwards, replacing any earlier handler.
            base.ShowAlert();
            AlertReset("Nt_Battle_018");
            _isShowAlert = true;
            if (_alertObject != null)
            {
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
        public override VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();
            vfx.Register(base.LoadResources(parent, isPlayer));
            // The base effect is registered first, so the hand-count widget exists before this
            // panel is built.
            vfx.Register(InstantVfx.Create(() =>
            {
                //自分情報UI作成
                GameMgr.GetIns().GetPrefabMgr().Load("UI/Battle/ClassInfomation_1");
                this._infomationUI = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("UI/Battle/ClassInfomation_1"));
                this._infomationUI.transform.parent = parent;
                this._infomationUI.transform.localPosition = this.GetClassInfomationPosition(isPlayer);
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
                this._playCountLabel = this._infomationUI.transform.Find("Label").gameObject.GetComponent<UILabel>();
                // Shows 0 until one of the hooked events reports a real count.
                _playCountLabel.text = "0";

                var collider = this._infomationUI.GetComponent<BoxCollider>();
                SetInformationColliderOffset(collider, isPlayer);

                var gameObjects = new System.Collections.Generic.List<GameObject>();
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
            player.OnAddPlayCardAfterEvent += () =>
            {
                UpdatePlayCount(player);
            };

            player.OnSpellPlayEvent += (GarbageCard) =>
            {
                UpdatePlayCount(player);
            };

            // The turn-end handler passes on UpdatePlayCount's result, which is always the empty
            // effect.
            player.OnTurnEndFinish += () =>
            {
                return UpdatePlayCount(player);
            };

        }

        public override void Recovery()
        {
            base.Recovery();
            this._infomationUI.SetActive(false);
            this._infomationUI.SetActive(true);
        }

        private VfxBase UpdatePlayCount(BattlePlayerBase battlePlayer)
        {
            // The label is written only once the panel exists. The empty effect is returned so
            // this method can also serve as the turn-end handler.
            if (this._infomationUI != null)
            {
                _playCountLabel.text = battlePlayer.TurnPlayCardCount.ToString();
            }
            return NullVfx.GetInstance();
        }

        private void OnAlertObjectClick(GameObject go)
        {
            List<string> info = new List<string>
            {
                Data.SystemText.Get("Nt_Battle_019"),
                Data.SystemText.Get("Nt_Battle_036")
            };
            ShowClassDetailInformation(info);
        }
    }
}
