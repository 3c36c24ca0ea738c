/*
 * Shows a player's grave count on a class panel. LoadResources builds the panel and its label
 * inside a sequential vfx step. SetUpEvent hooks the cemetery and necromance events so the count
 * is refreshed, and pressing the panel toggles an alert whose click opens a two-message detail
 * view. UpdateGraveCount can fire before the label exists; it then keeps the player in _player,
 * and the load step repeats the update once the label is made. The count covers only cemetery
 * entries whose IsClass is false.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Wizard.Battle.UI
{
    public class NecromanceInfomationUI : ClassInfomationUIBase
    {
        private const string NECROMANCE_INFOMATION_PATH = "UI/Battle/ClassInfomation_5";

        ObscuredInt _lastGraveCount = 0;
        UILabel _label1;
        BattlePlayerBase _player;
        Wizard.Battle.View.IBattlePlayerView _SelfBattlePlayerView;

        public NecromanceInfomationUI(BattlePlayerBase battlePlayerBase, Wizard.Battle.View.IBattlePlayerView battlePlayerView, int orderCount) : base(battlePlayerBase, orderCount)
        {
            _SelfBattlePlayerView = battlePlayerView;
        }
        
        public override void ShowInfomation(bool playEffect)
        {
            // The base always gets true here, whatever playEffect the caller passed.
            base.ShowInfomation(true);

            if (_infomationUI != null)
            {
                _infomationUI.SetActive(true);
            }
        }
        
        public override void HideInfomation()
        {
            base.HideInfomation();
            // There is no null check, so this relies on the load step having already created
            // _infomationUI.
            _infomationUI.SetActive(false);
        }

        protected override void ShowAlert()
        {
 
            // The alert opens only while the player view reports it is touchable; otherwise the
            // press does nothing and _isShowAlert keeps its value.
            if(_SelfBattlePlayerView.IsTouchable())
            {
                base.ShowAlert();
                AlertReset("Nt_Battle_026");
                _isShowAlert = true;
                if (_alertObject != null)
                {
                    // Assigning onClick rather than adding to it replaces any earlier handler, so
                    // repeated openings keep a single listener.
                    UIEventListener.Get(_alertObject).onClick = OnAlertObjectClick;
                }
            }
        }
        
        protected override void HideAlert()
        {
            if (_alertObject != null)
            {
                _alertObject.SetActive(false);
                // Clearing the flag here makes the next press on the panel try to open the alert
                // again.
                _isShowAlert = false;
            }
        }

        public override View.Vfx.VfxBase LoadResources(Transform parent, bool isPlayer)
        {
            var load = Wizard.Battle.View.Vfx.SequentialVfxPlayer.Create();

            // The base class's resources are registered first, so they load before this step
            // builds the panel.
            load.Register(base.LoadResources(parent, isPlayer));

            load.Register(Wizard.Battle.View.Vfx.InstantVfx.Create(() => {

                GameMgr.GetIns().GetPrefabMgr().Load(NECROMANCE_INFOMATION_PATH);

                _infomationUI = NGUITools.AddChild(parent.gameObject, GameMgr.GetIns().GetPrefabMgr().Get(NECROMANCE_INFOMATION_PATH));
                _infomationUI.transform.parent = parent;
                _infomationUI.transform.localPosition = GetClassInfomationPosition(isPlayer);
                // Each press toggles: a shown alert is hidden, otherwise ShowAlert tries to open
                // it.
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

                _label1 = _infomationUI.transform.Find("Label_1").gameObject.GetComponent<UILabel>();
                // The label reads 0 until the first UpdateGraveCount draws a real count.
                _label1.text = "0";
                _label1.gameObject.SetActive(true);

                var list = new System.Collections.Generic.List<GameObject>();
                list.Add(_infomationUI);
                UIManager.GetInstance().AttachAtlas(list);

                // The panel is built hidden; ShowInfomation makes it visible.
                _infomationUI.SetActive(false);
                
                BoxCollider collider = _infomationUI.GetComponent<BoxCollider>();
                SetInformationColliderOffset(collider, isPlayer);

                // _player is non-null only when an update arrived before _label1 existed.
                if (_player != null)
                {
                    // イベント起動前にBattlePlayerInfomationUIが作られていない場合にこちらから呼び出して初期化
                    UpdateGraveCount(_player);
                }
            }));
            
            return load;
        }

        public override void SetUpEvent(BattlePlayerBase player)
        {
            base.SetUpEvent(player);
            // The handler returns NullVfx, so this panel adds no visual step to the cemetery
            // event.
            player.OnAddCemeteryAfterEvent += () =>
            {
                UpdateGraveCount(player);
                return View.Vfx.NullVfx.GetInstance();
            };

            player.OnNecromance += (cemeteryCard, beforeSkillProcessor, necromanceCount) => { UpdateGraveCount(player); };
        }

        public override void Recovery()
        {
            base.Recovery();
            // Switching off and then on leaves the panel active whatever its state was, and
            // re-runs Unity's disable and enable callbacks on it.
            _infomationUI.SetActive(false);
            _infomationUI.SetActive(true);
        }

        void UpdateGraveCount(BattlePlayerBase player)
        {
            // It is too early to draw, so the player is remembered and the load step runs the
            // update later.
            if (_label1 == null)
            {
                _player = player;
                return;
            }

            // The count is taken when the vfx manager runs this step, not when the event fires.
            player.BattleMgr.VfxMgr.RegisterImmediateVfx(View.Vfx.InstantVfx.Create(()=> {
                
                int grveCount = 0;
                for (int i = 0; i < player.CemeteryList.Count; i++)
                {
                    // Example: a cemetery of four entries, one of them marked IsClass, shows 3.
                    if (!player.CemeteryList[i].IsClass) grveCount++;
                }
                _label1.text = grveCount.ToString();
                _label1.gameObject.SetActive(true);
            }));
        }
        
        void OnAlertObjectClick(GameObject go)
        {
            var message = new System.Collections.Generic.List<string>
            {
                Data.SystemText.Get("Nt_Battle_027"),
                Data.SystemText.Get("Nt_Battle_040"),
            };

            ShowClassDetailInformation(message);
        }
    }
}
