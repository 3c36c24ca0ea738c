/*
 * Network version of the spell charge skill. Its constructor attaches an OnSkillEnd handler that
 * records a RegisterSpellboost action with the network battle manager whenever the skill ends with
 * affected cards. Nothing is attached in watched or replay battles, or when the owner is not the
 * player and RegisterFilter filters this skill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
    public class NetworkSkill_spell_charge : Skill_spell_charge
    {
        public NetworkSkill_spell_charge(SkillParameter skillPrm, string option)
            : base(skillPrm, option)
        {
            RegisterSkillEndEvent();
        }

        private void RegisterSkillEndEvent()
        {
            // オンライン対戦で、観戦時の場合、ログと行動記録で処理をまとめるため、ここでは何もしない。
            if (GameMgr.GetIns().IsWatchBattle || GameMgr.GetIns().IsReplayBattle)
            {
                return;
            }

            // 効果対象がプレイヤーではなく、
            // 行動記録が不要となるスキルである場合は、何もしない。
            if (!SkillPrm.ownerCard.IsPlayer && RegisterFilter.IsFilterCard(this))
            {
                return;
            }

            Func<SkillBase, List<BattleCardBase>, SkillConditionCheckerOption, VfxBase> registerAction =
                (localSkill, localCards, checkerOption) =>
                {
                    // An empty card list records nothing. Either way the handler returns the
                    // shared NullVfx instance, so no effect is played.
                    if (localCards.Count() > 0)
                    {
                        // オンライン対戦時にルーンブーストによる
                        // スペルブーストの関係でスキルを再選択するパターン
                        RegisterSpellboost regSpellboostLog = new RegisterSpellboost(localCards, localSkill, AddCount, DiffAddCount);
                        (BattleManagerBase.GetIns() as NetworkBattleManagerBase).RegisterActionManager.Add(regSpellboostLog);
                    }

                    return NullVfx.GetInstance();
                };

            OnSkillEnd -= registerAction;
            OnSkillEnd += registerAction;
        }
    }
}
