/*
 * Shows a first-battle settings dialog whose two toggles control the battle effect display and the
 * leader animation. Create instantiates a copy of the prefab held by UIManager and places it in an
 * OK-only dialog. When the copy's Start runs, it picks defaults from the device's GPU and memory
 * quality levels and forces effects on for low-level machines. It then writes these to
 * PlayerPrefsWrapper and wires each toggle so later changes are saved too.
 */
using UnityEngine;
using Wizard.Dialog.Setting;
using Zenvalor;
using Cute;

namespace Wizard.Dialog.Setting
{
    public class SettingFirstBattle : MonoBehaviour
    {
        [SerializeField]
        private UIToggle _toggleBattleEffectDisplay;

        [SerializeField]
        private UIToggle _toggleBattleLeaderAnimation;

        public static void Create(System.Action onClose)
        {
            // The toggles act on this new instance, which the dialog takes over through SetObj at
            // the instance's current local position.
            var copy = UnityEngine.Object.Instantiate(UIManager.GetInstance().SettingFirstBattle);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Data.SystemText.Get("OtherTop_0034"));
            dialog.SetObj(copy.gameObject, copy.transform.localPosition);
            dialog.SetFadeButtonEnabled(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE_TRANS;
            // onClose is passed straight through to the dialog, and this class keeps no reference
            // to the dialog.
            dialog.OnClose = onClose;
        }

        enum eBattleQualityLevel
        {
            Level_1,
            Level_2,
        }

        /// <summary>
        /// Rows are indexed by GPU quality level and columns by memory quality level; only row 3,
        /// column 1 gives Level_2, and every other cell gives Level_1.
        /// </summary>
        eBattleQualityLevel[][] _tableQualityLevelSetting = new eBattleQualityLevel[][]{
            new eBattleQualityLevel[]{ eBattleQualityLevel.Level_1,eBattleQualityLevel.Level_1},
            new eBattleQualityLevel[]{ eBattleQualityLevel.Level_1,eBattleQualityLevel.Level_1},
            new eBattleQualityLevel[]{ eBattleQualityLevel.Level_1,eBattleQualityLevel.Level_1},
            new eBattleQualityLevel[]{ eBattleQualityLevel.Level_1,eBattleQualityLevel.Level_2},
        };

        private eBattleQualityLevel GetBattleQualityLevel()
        {
            QualityManager.GPUQualityLevel gpulevel = QualityManager.GetGPUQualityLevel();
            QualityManager.MemoryQualityLevel memorylevel = QualityManager.GetMemoryQualityLevel();

            // Both enum values are cast straight to indexes, so they must fall in 0–3 and 0–1. For
            // example, GPU 3 with memory 1 returns Level_2, while GPU 3 with memory 0 returns
            // Level_1.
            return _tableQualityLevelSetting[(int)gpulevel][(int)memorylevel];
        }

        private void Start()
        {
            // The switch below replaces these starting values, because it handles both enum
            // members.
            bool sw_leader = true;
            bool sw_effect = false;
            switch (GetBattleQualityLevel())
            {
                // Level_1 turns battle effects on and leader animation off; Level_2 does the
                // reverse.
                case eBattleQualityLevel.Level_1:
                    sw_leader = false;
                    sw_effect = true;
                    break;
                case eBattleQualityLevel.Level_2:
                    sw_leader = true;
                    sw_effect = false;
                    break;
            }

            var isSimpleEffect = NtSimpleEffectMgr.GetInstance().isLowLevelMachine();

            // On a low-level machine, the simple effect type is stored and the scenario effect is
            // turned off before the toggles are built, matching the NT_SIMPLE branch in the effect
            // toggle's callback.
            if(isSimpleEffect)
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, (int)NtSimpleEffectType.NT_SIMPLE);
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT, false);
            }

            //低画质中会强制走极简效果
            sw_effect |= isSimpleEffect;
      
            // These are stored before InitUIToggle, so the preferences hold the chosen defaults
            // even if no toggle change event fires.
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT, sw_effect);
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, sw_leader);

            // For example, on a low-level machine, switching this toggle off stores NT_CLOSE and
            // switching it back on stores NT_SIMPLE; on other machines, on stores NT_NORMAL.
            InitUIToggle(_toggleBattleEffectDisplay, sw_effect, () =>
            {
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT, _toggleBattleEffectDisplay.value);
                NtSimpleEffectType spbe;
                if (isSimpleEffect)
                {
                    spbe = _toggleBattleEffectDisplay.value ? NtSimpleEffectType.NT_SIMPLE : NtSimpleEffectType.NT_CLOSE;
                }
                else
                {
                    spbe = _toggleBattleEffectDisplay.value ? NtSimpleEffectType.NT_NORMAL : NtSimpleEffectType.NT_CLOSE;
                }
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.NT_SIMPLE_BATTLE_EFFECT, (int)spbe);
            });

            InitUIToggle(_toggleBattleLeaderAnimation, sw_leader, () =>
            {
                PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SHOW_LEADER_ANIMATION, _toggleBattleLeaderAnimation.value);
            });
        }

        private void InitUIToggle(UIToggle uiToggle, bool value, System.Action onChange)
        {
            // The value is set before the change delegate is added.
            uiToggle.value = value;

            // The delegate captures this flag, so the first onChange call is treated as the
            // initial one and plays no toggle sound, while each later call plays the sound for the
            // new value.
            bool isInit = true;

            EventDelegate.Add(uiToggle.onChange, () =>
            {
                if (!isInit)
                {
                    GameMgr.GetIns().GetSoundMgr().PlayToggleSe(uiToggle.value);
                }

                isInit = false;

                // The callback runs on every onChange call, including the first, so the
                // preferences are written again at that point.
                onChange.Call();
            });
        }
    }
}
