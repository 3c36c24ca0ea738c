/*
 * Tutorial form of evolution touch handling. Construction goes straight to the base, including the
 * factory that builds the skill target processor, whose bool picks the tutorial or normal kind.
 * The only change is that no evolution message is shown.
 */
using System;
using System.Collections.Generic;
using Wizard.Battle.TransitionDestination;
using Wizard.Battle.Tutorial;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class TutorialEvolutionTouchProcessor : EvolutionTouchProcessor
    {
        public TutorialEvolutionTouchProcessor(TutorialBattleMgrBase tutorialBattleMgr,
            InputMgr inputMgr,
            Resource.IBattleResourceMgr resourceMgr,
            bool isDetailPanelEvolution,
            Func<
                BattleCardBase /* selectCard */, 
                List<BattleCardBase> /* selectedCards */, 
                List<SkillBase> /* selectSkills */, 
                bool /* useTutorialTarget ( true:TutorialSkillTargetSelectTouchProcessor false:SkillTargetSelectTouchProcessor ) */,
                SkillTargetSelectTouchProcessor
            > getSkillTargetSelectTouchProcessorFunc,
            Prediction prediction) : base(tutorialBattleMgr, inputMgr, resourceMgr, isDetailPanelEvolution, getSkillTargetSelectTouchProcessorFunc, prediction)
        {
        }

        /// <summary>
        /// Returns the shared empty vfx, so the message step plays nothing.
        /// </summary>
        public override VfxBase ShowEvolutionMessage()
        {
            return NullVfx.GetInstance();
        }
    }
}
