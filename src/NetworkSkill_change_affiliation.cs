/*
 * Network version of the affiliation-change skill. It turns off target indication, and when
 * RegisterStop is called for a card it queues a RegisterAttach for that one card on the setup-card
 * event of the current battle manager, which must be a NetworkBattleManagerBase.
 */
using System.Collections.Generic;

public class NetworkSkill_change_affiliation : Skill_change_affiliation
{
    public override bool IsTargetIndicate => false;
    public NetworkSkill_change_affiliation(SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
    }

    public override void RegisterStop(BattleCardBase card)
    {
        // カードの所属陣営変更を登録
        RegisterAttach registerAttach = new RegisterAttach(new List<BattleCardBase>() { card }, this, true);
        ((BattleManagerBase.GetIns() as NetworkBattleManagerBase)._networkBattleSetupCardEventBase).AddRegisterActionManager(registerAttach);
    }
}
