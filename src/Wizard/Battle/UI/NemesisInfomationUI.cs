/*
 * Shows whether a player is resonating, which here means the card count in ibx.DeckCardList is
 * even. The panel built in LoadResources holds "On" and "Off" children. For an even count,
 * UpdateResonance shows the On child and, when allowed, queues a one-shot effect; for an odd count
 * it hides that child and drops the effect. It runs when the panel is shown and after each
 * OnChangeDeckAfterEvent hooked in SetUpEvent. Pressing the panel toggles an alert whose text
 * follows the same parity, and clicking the alert opens a two-message detail view.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wizard.Battle.UI
{
    public class NemesisInfomationUI : ClassInfomationUIBase
    {
        private const string sResonatePath = "UI/Battle/ClassInfomation_8";
        private int _classLife = 0;
        private View.Vfx.VfxBase _playVfx = null;
        private Wizard.Battle.View.IBattlePlayerView _SelfBattlePlayerView;
        private GameObject _resonatePanel;
        private GameObject _notResonatePanel;
        
        public NemesisInfomationUI(BattlePlayerBase player, Wizard.Battle.View.IBattlePlayerView battlePlayerView, int orderCount) : base(player, orderCount)
        {
            _SelfBattlePlayerView = battlePlayerView;
        }
        
        public override void ShowInfomation(bool playEffect)
        {
            // The base always gets true; the caller's playEffect goes on to UpdateResonance
            // instead.
            base.ShowInfomation(true);

            if (_infomationUI != null)
            {
                _infomationUI.SetActive(true);
            }

            // This runs after the panel is activated, because UpdateResonance plays its effect
            // only while the panel is activeSelf.
            UpdateResonance(playEffect);
        }

        public override void HideInfomation()
        {
            base.HideInfomation();
            // This relies on the load step having created _infomationUI.
            _infomationUI.SetActive(false);
        }


        protected override void ShowAlert()
        {
            if (!_SelfBattlePlayerView.IsTouchable()) return;

            // This is the same parity test as UpdateResonance: an odd count picks the key used
            // while not resonating, and an even count picks the other key.
            if (ibx.DeckCardList.Count % 2 == 1)
            {
                AlertReset("Nt_Battle_047");
            }
            else
            {
                AlertReset("Nt_Battle_048");
            }
            _isShowAlert = true;
            if (_alertObject != null)
            {
                UIEventListener.Get(_alertObject).onClick = OnAlertObjectClick;
            }
            // base.ShowAlert runs last, after the text and the click handler are set.
            base.ShowAlert();
        }

        protected override void HideAlert()
        {
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
                // Clearing the flag lets the next press open the alert again.
                _isShowAlert = false;
            }
        }

        public override View.Vfx.VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            var load = Wizard.Battle.View.Vfx.SequentialVfxPlayer.Create();

            load.Register(base.LoadResources(parent, isPlayer));

            load.Register(Wizard.Battle.View.Vfx.InstantVfx.Create(() => {

                GameMgr.GetIns().GetPrefabMgr().Load(sResonatePath);

                _infomationUI = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get(sResonatePath));
                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);

                // Each press toggles the alert between shown and hidden.
                _infomationUI.GetComponent<WizardUIButton>().onPress.Add(new EventDelegate(() => {
                    if (_isShowAlert)
                    {
                        HideAlert();
                    }
                    else
                    {
                        ShowAlert();
                    }
                }));

                _resonatePanel = _infomationUI.transform.Find("On").gameObject;
                _notResonatePanel = _infomationUI.transform.Find("Off").gameObject;

                {                
                    // Both children get the same label text, so either state carries it.
                    string text = Data.SystemText.Get("Battle_0487");
                    _notResonatePanel.transform.Find("Label_1").gameObject.GetComponent<UILabel>().text = text;
                    _resonatePanel.transform.Find("Label_1").gameObject.GetComponent<UILabel>().text = text;
                }

                var list = new System.Collections.Generic.List<GameObject>();
                list.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(list);

                // The panel is built hidden; ShowInfomation activates it.
                _infomationUI.SetActive(false);
                // Puts the panel on the FrontUI layer.
                _infomationUI.SetLayer(LayerMask.NameToLayer("FrontUI"),true);
            }));
            
            return load;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            // Every deck change re-evaluates resonance with the effect requested. UpdateResonance
            // still skips the effect during recovery or while the panel is inactive.
            player.OnChangeDeckAfterEvent += (changeCount, skillProcessor, summons) => { UpdateResonance(playEffect: true); };
        }

        public override void Recovery()
        {
            base.Recovery();
            // Switching off and then on leaves the panel active and re-runs Unity's disable and
            // enable callbacks.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }
        
        View.Vfx.VfxBase UpdateResonance(bool playEffect = true)
        {
            var nullVfx = (Wizard.Battle.View.Vfx.NullVfx) Wizard.Battle.View.Vfx.NullVfx.GetInstance();

            var session = BattleManagerBase.GetIns().VfxMgr;

            // Nothing is changed before the load step has run.
            if (_infomationUI != null)
            {
                // Example: 29 cards gives a remainder of 1, so the On child is hidden; 30 cards
                // gives 0, so it is shown.
                if (ibx.DeckCardList.Count % 2 == 1)
                {
                    _resonatePanel.SetActive(false);
                    
                    // Removes the most recently registered resonance effect from the immediate vfx
                    // queue.
                    session.RemoveImmediateVfx(_playVfx);
                    
                    return nullVfx;
                }

                _resonatePanel.SetActive(true);

                // The effect is skipped when the caller asks for none, while the battle is
                // recovering, or while the panel is inactive; the On child is still shown in each
                // of these cases.
                if (playEffect && !BattleManagerBase.GetIns().IsRecovery && _infomationUI != null && _infomationUI.activeSelf)
                {
                    // The latest effect is kept in _playVfx so that an odd count can remove it
                    // later.
                    _playVfx = new View.Vfx.LoadAndPlayEffectVfx("stt_act_resonance_1", "se_stt_act_resonance_1",
                        _infomationUI.gameObject.transform);

                    session.RegisterImmediateVfx(_playVfx);
                }
            }

            // Both paths return the shared NullVfx; any effect goes through the immediate vfx
            // queue instead.
            return nullVfx;
        }

        void OnAlertObjectClick(GameObject go)
        {
            var message = new System.Collections.Generic.List<string>
            {
                Data.SystemText.Get("Nt_Battle_045"),
                Data.SystemText.Get("Nt_Battle_046"),
            };

            ShowClassDetailInformation(message);
        }
    }
}
