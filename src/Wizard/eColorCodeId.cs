/*
 * Names colour slots for UI elements such as card panel titles, footers, win and lose displays,
 * buttons, orb effects and class outlines; members take implicit values from 0 in declaration
 * order, so MAX equals the count of real entries, 53.
 */
using UnityEngine;

namespace Wizard
{
    public enum eColorCodeId
    {
        /// <summary>
        /// Entries come in groups per element: outline, then top and bottom gradient colours, in
        /// that order.
        /// </summary>
        CARD_PANEL_QUEST_TITLE_OUTLINE,
        CARD_PANEL_QUEST_TITLE_GRAD_TOP,
        CARD_PANEL_QUEST_TITLE_GRAD_BOTTOM,
        
        CARD_PANEL_GP_SP_LINE_SPRITE_COLOR,
        CARD_PANEL_GP_SP_TITLE_OUTLINE,
        CARD_PANEL_GP_SP_TITLE_GRAD_TOP,
        CARD_PANEL_GP_SP_TITLE_GRAD_BOTTOM,
        CARD_PANEL_GP_SP_ROUND_INFO_OUTLINE,
        
        GP_SP_BACK_BTN_GRAD_TOP,
        GP_SP_BACK_BTN_GRAD_BOTTOM,
        
        GP_SP_FOOTER_OUTLINE,
        GP_SP_FOOTER_GRAD_TOP,
        GP_SP_FOOTER_GRAD_BOTTOM,
        
        GP_SP_WIN_NUM_OUTLINE,
        GP_SP_WIN_NUM_GRAD_TOP,
        GP_SP_WIN_NUM_GRAD_BOTTOM,
        GP_SP_WIN_NUM_UNIT_OUTLINE,
        GP_SP_WIN_NUM_UNIT_GRAD_TOP,
        GP_SP_WIN_NUM_UNIT_GRAD_BOTTOM,

        GP_SP_WIN_OUTLINE,
        GP_SP_WIN_GRAD_TOP,
        GP_SP_WIN_GRAD_BOTTOM,
        
        GP_SP_LOSE_OUTLINE,
        GP_SP_LOSE_GRAD_TOP,
        GP_SP_LOSE_GRAD_BOTTOM,

        GP_SP_MATCH_COLOR,
        GP_SP_DECISION_BTN_2_COLOR,

        CARD_PANEL_GP_LINE_SPRITE_COLOR,
        CARD_PANEL_GP_TITLE_OUTLINE,
        CARD_PANEL_GP_TITLE_GRAD_TOP, 
        CARD_PANEL_GP_TITLE_GRAD_BOTTOM, 
        
        WIN_ORB_EFFECT_COLOR,
        LOSE_ORB_EFFECT_COLOR,
        DECISION_BTN_2_COLOR,

        /// <summary>
        /// Nine class outline entries, ELF at 34 through SHADOW at 42.
        /// </summary>
        CLASS_ELF_OUTLINE,
        CLASS_ROYAL_OUTLINE,
        CLASS_WITCH_OUTLINE,
        CLASS_DRAGON_OUTLINE,
        CLASS_NECROMANCER_OUTLINE,
        CLASS_VANPIRE_OUTLINE,
        CLASS_BISHOP_OUTLINE,
        CLASS_NEMESIS_OUTLINE,
        CLASS_SHADOW_OUTLINE,

        /// <summary>
        /// Eight sealed class effect entries, 43 through 50.
        /// </summary>
        SEALED_CLASS_ELF_EFFECT_COLOR,
        SEALED_CLASS_ROYAL_EFFECT_COLOR,
        SEALED_CLASS_WITCH_EFFECT_COLOR,
        SEALED_CLASS_DRAGON_EFFECT_COLOR,
        SEALED_CLASS_NECRO_EFFECT_COLOR,
        SEALED_CLASS_VAMPIRE_EFFECT_COLOR,
        SEALED_CLASS_BISHOP_EFFECT_COLOR,
        SEALED_CLASS_NEMESIS_EFFECT_COLOR,

        DECISION_BTN_COLOR,
        GP_SP_DECISION_BTN_COLOR,
        
        /// <summary>
        /// Inserting any entry above shifts every later value and MAX by one.
        /// </summary>
        MAX
    }
}
