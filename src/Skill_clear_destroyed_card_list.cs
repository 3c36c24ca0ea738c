/*
 * Clears the destroyed card list of the player who owns each target and plays the returned effects
 * in parallel. When logging is on, it mirrors the clear in the battle log.
 */
using Wizard;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

public class Skill_clear_destroyed_card_list : SkillBase
{
    public Skill_clear_destroyed_card_list(SkillParameter skillPrm, string option) : base(skillPrm, option) { }

    public override VfxWithLoading Start(CallParameter parameter)
    {
        var vfx = ParallelVfxPlayer.Create();
        foreach(BattleCardBase target in parameter.targetCards)
        {
            var player = target.SelfBattlePlayer;
            vfx.Register(player.ClearDestroyedCardList(this));

            if (this.IsBattleLog)
            {
                // The log entry is added before the log's own list is cleared. A player who owns
                // several targets is cleared once per target.
                BattleLogManager.GetInstance().AddLogSkillClearDestroyedCardList(this, player);
                BattleLogManager.GetInstance().ClearDestroyedCardList(player.IsPlayer);
            }
        }
        return VfxWithLoading.Create(vfx);
    }
}
