/*
 * Builds the text for a battle card's buff detail panel: a fixed title plus one localized line per
 * kind of active buff. NeedBuffDetailText decides whether a card has any buff worth listing.
 * SetBuffDetailLabel gathers the card's buff source skills, unwrapping attach skills recursively,
 * and appends a line for each kind found. It then writes the result into the buff label, and
 * Height sums the title height and the label height so callers can size the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.UI;

public class BuffDetailInfoUI : MonoBehaviour
{
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UILabel _buffLabel;

    private const float TITLE_HEIGHT = 50;

    public float Height
    { 
        // Uses the label's current height, so the value depends on the text the label currently
        // holds.
        get { return TITLE_HEIGHT + _buffLabel.height; }
    }

    public void Initialize()
    {
        _titleLabel.text = Wizard.Data.SystemText.Get("BattleLog_0268");
    }

    public void SetBuffDetailLabel(BattleCardBase cardBase)
    {
        System.Text.StringBuilder buffTextsStringBuilder = new System.Text.StringBuilder();

        // Flattening replaces each attach-skill wrapper with the skills it attached to this card,
        // so the type checks below see those skills directly.
        List<SkillBase> buffSkills = GetAllBuffSkills(cardBase, cardBase.BuffInfoList.Select(b => b.SkillFrom).ToList());

        // コスト増減用スキルが付与されている場合
        if (cardBase.Cost != cardBase.BaseCost)
        {
            // コスト増減値
            int costDiff = (cardBase.Cost - cardBase.BaseCost);
			// The cost line is driven by the cost difference, not by the skill type; Cost 3 with
			// BaseCost 5 gives "-2", and Cost 6 with BaseCost 4 gives "+2".
			string costDiffText = (costDiff > 0) ? "+" + costDiff : costDiff.ToString();

            AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0273", costDiffText));
        }

        if (buffSkills.Any(s => s is Skill_powerup || s is Skill_power_down))
        {
            // Totals come from the card rather than from each skill, so several power skills yield
            // one line, and buffs that cancel out to 0/0 yield none.
            int currentAtkBuff = cardBase.GetCurrentAtkBuff();
            int currentLifeBuff = cardBase.GetCurrentLifeBuff();

            if (currentAtkBuff != 0 || currentLifeBuff != 0)
            {
                // 文字列の表示ために数値を書式化
                string atkBuffValueString = string.Empty;
				string lifeBuffValueString = string.Empty;
				BattleLogUtility.GetBuffValueStringFormatted(currentAtkBuff, currentLifeBuff, ref atkBuffValueString, ref lifeBuffValueString);

                AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0040", atkBuffValueString, lifeBuffValueString));
            }
        }

        if (buffSkills.Any(s => s is Skill_quick))
        {
            AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0011"));
        }

        if (buffSkills.Any(s => s is Skill_rush))
        {
            AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0012"));
        }

        if (buffSkills.Any(s => s is Skill_attack_count))
        {
            // Shows the card's current maximum attack count, not a value taken from the skill.
            AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0018", cardBase.MaxAttackableCount.ToString()));
        }

        if (buffSkills.Any(s => s is Skill_ignore_guard))
        {
            AppendBuffText(buffTextsStringBuilder, Wizard.Data.SystemText.Get("BattleLog_0008"));
        }

		// Line order follows the order of the checks above; with no matching buff the label is set
		// to an empty string.
		_buffLabel.text = buffTextsStringBuilder.ToString();
    }

    /// <summary>
    /// For an attach skill, only buff entries whose target is this card contribute, and their
    /// attached skills are recursed into so nested attach skills resolve too. Duplicates are kept,
    /// which is harmless because callers only test with Any.
    /// </summary>
    private static List<SkillBase> GetAllBuffSkills(BattleCardBase cardBase, List<SkillBase> buffSkills)
    {
        List<SkillBase> resultBuffSkillList = new List<SkillBase>();

        foreach (SkillBase skill in buffSkills)
        {
            // 憑依スキルについては、Buff情報として含まれている場合のみ表記対象とする
            if (skill is Skill_attach_skill)
            {
                resultBuffSkillList.AddRange(GetAllBuffSkills(cardBase, skill.GetBuffInfoContainer().Where(b => cardBase == b._targetCard).Select(b => b._attachSkill).ToList()));
            }
            // それ以外のスキルの場合はそのまま表記対象とする
            else
            {
                resultBuffSkillList.Add(skill);
            }
        }

        return resultBuffSkillList;
    }

    public void AppendBuffText(System.Text.StringBuilder buffTextsStringBuilder, string buffText)
    {
        // The separator goes only between entries, so there is never a leading or trailing line
        // break.
        if (buffTextsStringBuilder.Length > 0)
        {
            // 改行
            buffTextsStringBuilder.Append("\r\n");
        }

        buffTextsStringBuilder.Append(buffText);
    }

    public static bool NeedBuffDetailText(BattleCardBase cardBase)
    {
        // Class cards never get buff detail text.
        return (!cardBase.IsClass) && cardBase.BuffInfoList.Exists(b => ExistSkillNeedBuffDetailText(cardBase, b.SkillFrom));
    }

    private static bool ExistSkillNeedBuffDetailText(BattleCardBase cardBase, SkillBase skill)
    {
        // Covers the same kinds that SetBuffDetailLabel lists, but cost is matched here by skill
        // type, while the label checks the actual cost difference.
        return  
              (skill is Skill_quick) ||
              (skill is Skill_ignore_guard) ||
              (skill is Skill_attack_count) ||
              (skill is Skill_rush) ||
              (skill is Skill_cost_change) ||
              ExistSKillPowerChangeNeedDetailText(cardBase, skill) ||
              ExistAttachSkillNeedDetailText(cardBase, skill);
    }

    private static bool ExistSKillPowerChangeNeedDetailText(BattleCardBase cardBase, SkillBase skill)
    {
        if (skill is Skill_powerup || skill is Skill_power_down)
        {
            int currentAtkBuff = cardBase.GetCurrentAtkBuff();
            int currentLifeBuff = cardBase.GetCurrentLifeBuff();

            return (currentAtkBuff != 0 || currentLifeBuff != 0);
        }

        return false;
    }

    private static bool ExistAttachSkillNeedDetailText(BattleCardBase cardBase, SkillBase skill)
    {
        // Uses the same target-card filter as GetAllBuffSkills and recurses through
        // ExistSkillNeedBuffDetailText to handle nested attach skills.
        return (skill is Skill_attach_skill) && skill.GetBuffInfoContainer().Any(b => (cardBase == b._targetCard) && ExistSkillNeedBuffDetailText(cardBase, b._attachSkill));
    }
}
