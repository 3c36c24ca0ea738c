/*
 * Raises the rally count of the player who owns each target card by the add_rally_count option,
 * and returns no visual effect.
 */
using System.Linq;
using Wizard;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

public class Skill_change_rally_count : SkillBase
{
    public Skill_change_rally_count(SkillParameter skillPrm, string option) : base(skillPrm, option) { }

    public override VfxWithLoading Start(CallParameter parameter)
    {
        // A missing option gives 0. Two targets owned by the same player add the count twice.
        int rally_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_rally_count, 0);
        var targets = parameter.targetCards.ToArray();
        for(int i = 0; i < targets.Length; ++i)
        {
            BattleCardBase targetCard = targets[i];
            BattlePlayerBase player = targetCard.SelfBattlePlayer;
            player.AddRallyCount(rally_count);
        }
        return NullVfxWithLoading.GetInstance();
    }
}
