/*
 * Network version of the cemetery-changing skill. After the base Start runs, it records the
 * cemetery change with the network battle manager's register-action manager. Cards added count as
 * a positive amount and cards gained as a negative one, each tagged with whether the skill's owner
 * is the player.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// 墓地の数を変化させるスキル(主に肉壁用)
/// </summary>
public class NetworkSkill_change_cemetery : Skill_change_cemetery
{
    public NetworkSkill_change_cemetery(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }

    /// <summary>
    /// スキル開始時処理
    /// </summary>
    public override VfxWithLoading Start(CallParameter parameter)
    {
        VfxWithLoading vfxWithLoading = base.Start(parameter);
        // 墓地増加分の登録
        if (AddCemeteryCount > 0)
        {
            (SkillPrm.selfBattlePlayer.BattleMgr as NetworkBattleManagerBase).RegisterActionManager
                    .Add(new RegisterPlayerParameter(RegisterActionBase.ActionBaseParameter.cemetery, AddCemeteryCount, SkillPrm.selfBattlePlayer.IsPlayer));
        }

        // 墓地獲得分の登録
        if (GainCemeteryCount > 0)
        {
            (SkillPrm.selfBattlePlayer.BattleMgr as NetworkBattleManagerBase).RegisterActionManager
                    .Add(new RegisterPlayerParameter(RegisterActionBase.ActionBaseParameter.cemetery, -1 * GainCemeteryCount, SkillPrm.selfBattlePlayer.IsPlayer));
        }
        return vfxWithLoading;
    }
}
