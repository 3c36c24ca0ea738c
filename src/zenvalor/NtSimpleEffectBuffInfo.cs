/*
 * Holds the lookup tables and per-icon record behind the battle status icons. mSimpleEffectDict
 * maps effect types to sprite names and also decides which types NtSimpleEffect accepts.
 * mBuffIconDict maps skill gain types to sprite names, and GetSimpleEffectName maps them to
 * display text. NtSimpleEffectBuffInfo ties one created icon object to its sprite and effect type.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

namespace Zenvalor
{
    public class NtSimpleEffectConstant
    {
        // 添加新的效果后请修改
        public static Dictionary<EffectMgr.EffectType, string> mSimpleEffectDict = new Dictionary<EffectMgr.EffectType, string>()
        {
            { EffectMgr.EffectType.STT_LOOP_GUARD_1,"nt_battle_buff_icon_06"},
            { EffectMgr.EffectType.STT_LOOP_SNEAK_1,"nt_battle_buff_icon_02"},
            { EffectMgr.EffectType.STT_LOOP_REDUCTION_1,"nt_battle_buff_icon_01"},
            { EffectMgr.EffectType.STT_LOOP_PROTECTION_1,"nt_battle_buff_icon_01"},
            { EffectMgr.EffectType.STT_LOOP_SKILL_INVINCIBLE_1,"nt_battle_buff_icon_07"},
            { EffectMgr.EffectType.STT_LOOP_HOLD_4,"nt_battle_buff_icon_04"},
            { EffectMgr.EffectType.STT_LOOP_UNATTACKED_1,"nt_battle_buff_icon_05"},
            { EffectMgr.EffectType.STT_LOOP_UNSELECTED_1,"nt_battle_buff_icon_03"},
            { EffectMgr.EffectType.STT_LOOP_HEAVENLYAEGIS_1,"nt_battle_buff_icon_07"},
            { EffectMgr.EffectType.STT_LOOP_PROTECTION_2,"nt_battle_buff_icon_08"},
        };
        // 添加新的效果后请修改
        public static Dictionary<SkillGainType, string> mBuffIconDict = new Dictionary<SkillGainType, string>()
        {
            { SkillGainType.Guard,"nt_battle_buff_icon_06"},
            { SkillGainType.NotBeAttacked,"nt_battle_buff_icon_05"},
            { SkillGainType.Sneak,"nt_battle_buff_icon_02"},
            { SkillGainType.ShieldSkill,"nt_battle_buff_icon_01"},
            { SkillGainType.ShieldAll,"nt_battle_buff_icon_07"},
            { SkillGainType.Untouchable,"nt_battle_buff_icon_03"},
            { SkillGainType.Indestructible,"nt_battle_buff_icon_07"},
            { SkillGainType.ForceAttack,"nt_battle_buff_icon_04"},
            { SkillGainType.DamageMaxClipping,"nt_battle_buff_icon_07"},
        };

        /// <summary>
        /// ShieldSkill, Indestructible and DamageMaxClipping share the NtSimpleEffect_101 text; any
        /// type not listed returns an empty string.
        /// </summary>
        public static string GetSimpleEffectName(SkillGainType skillgainType)
        {
            SystemText st = Data.SystemText;
            // 添加新的效果后请修改
            switch (skillgainType)
            {

                case SkillGainType.Guard:
                    return st.Get("NtSimpleEffect_106");
                case SkillGainType.NotBeAttacked:
                    return st.Get("NtSimpleEffect_105");
                case SkillGainType.Sneak:
                    return st.Get("NtSimpleEffect_102");
                case SkillGainType.ShieldSkill:
                case SkillGainType.Indestructible:
                case SkillGainType.DamageMaxClipping:
                    return st.Get("NtSimpleEffect_101");
                case SkillGainType.ShieldAll:
                    return st.Get("NtSimpleEffect_107");
                case SkillGainType.Untouchable:
                    return st.Get("NtSimpleEffect_103");
                case SkillGainType.ForceAttack:
                    return st.Get("NtSimpleEffect_104");
                default:
                    return "";

            }
        }




    }


    /// <summary>
    /// Record for one icon built by NtSimpleEffect, holding the instantiated object and its sprite
    /// so the icon can later be shown, tinted or destroyed.
    /// </summary>
    public class NtSimpleEffectBuffInfo
    {
        public EffectMgr.EffectType mEffectType;
        public string mSimpleEffectName;
        public GameObject mSpriteObj;
        public UISprite mSpite;
        public int buffId;

        /// <summary>
        /// Toggles the icon object; skipped when the object is missing.
        /// </summary>
        public void Show(bool isShow)
        {
            if (mSpriteObj != null)
            {
                mSpriteObj.SetActive(isShow);
            }
        }

        /// <summary>
        /// Destroys the object at once. The reference is not cleared, but a destroyed Unity object
        /// compares equal to null, so a later Show does nothing.
        /// </summary>
        public void Clear()
        {
            if (mSpriteObj != null)
            {
                GameObject.DestroyImmediate(mSpriteObj);
            }
        }


    }
}
