using System.Collections.Generic;
using Wizard.Battle.Touch;
using Wizard.Battle.Tutorial;

/// <summary>
/// The touches of a tutorial battle: the script's step decides which card may act (the cards
/// check it themselves), and the targets of a skill are picked the tutorial's way.
/// </summary>
public class TutorialTouchControl : TouchControl
{
    protected readonly TutorialBattleMgrBase _tutorialBattleMgr;

    public TutorialTouchControl(TutorialBattleMgrBase battleMgr, BattleCamera battleCamera, BackGroundBase backGround)
        : base(battleMgr, battleCamera, backGround)
    {
        _tutorialBattleMgr = battleMgr;
    }

    protected override SkillTargetSelectTouchProcessor CreateSkillTargetSelectTouchProcessor(BattleCardBase actCard, List<BattleCardBase> selectedCards, List<SkillBase> selectSkills, bool isEvolve)
    {
        return new TutorialSkillTargetSelectTouchProcessor(_tutorialBattleMgr, actCard, selectSkills, GetPrediction(), selectedCards, isEvolve);
    }
}
