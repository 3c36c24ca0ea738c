/*
 * Field card used for simulation: it behaves as a FieldBattleCard but gets a null view, a shared
 * no-op effect creator and a skill creator for simulated play, so simulated turns run without any
 * display.
 */
using Wizard.Battle.View;
using Wizard.Battle.Domain;
using Wizard.Battle.Operation;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;


namespace Wizard.Battle.Card
{
    /// <summary>
    /// 仮想戦場カードクラス
    /// </summary>
    public class VirtualFieldBattleCard : FieldBattleCard, IVirtualBattleCard
    {
        /// <summary>ランダムスキルを使った？</summary>
        public bool UsedRandomSkill { get; set; }

        public VirtualFieldBattleCard(BuildInfo buildInfo) : base(buildInfo)
        {
        }

        protected override IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
        {
            // Always a null view, whatever isNullView says.
            return new NullFieldBattleCardView(buildInfo);
        }

        protected override ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
        {
            return NullCardVfxCreator.GetInstance();
        }

        public override SkillCreator CreateSkillCreator(BattlePlayerBase selfBattlPlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr)
        {
            // Takes the resource manager from the build info, not from the resourceMgr argument.
            return new SimulateSkillCreator(this, selfBattlPlayer, opponentBattlePlayer, _buildInfo.ResourceMgr);
        }
    }
}
