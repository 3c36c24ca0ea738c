/*
 * Gives the tag owner a clash-related ability by setting a flag on it. The ability is chosen by
 * the first token of the first expression, and only four abilities have any effect on the
 * simulation.
 */
namespace Wizard
{
	using System.Collections.Generic;

	/// <summary>
	/// クラッシュコンバット絡みで、自身にブーストやクイック等の効果を与えるタグ。
	/// </summary>
	public class AIClashSkill : AIScriptArgumentExpressions
	{
		/// <summary>
		/// スキルの種類。
		/// </summary>
		public AIScriptTokenArgType Skill { get; private set; }

		public AIClashSkill(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);

			// Skill starts as NONE, so an empty expression list or a first token that is not an
			// argument token makes Execute change nothing.
			Skill = AIScriptTokenArgType.NONE;
			if (_exprList == null || _exprList.Count < 1)
			{
				// キル付与の場合が抜ける。
				return;
			}

			// 設定されているスキルの種類を取得しておく。
			AIScriptArgumentToken argToken = _exprList[0].TokenList[0] as AIScriptArgumentToken;
			// This reads TokenList[0] with no count check, so a non-empty first expression must
			// hold a token.
			if (argToken != null)
			{
				Skill = argToken.ArgumentType;
			}
		}

		public override void Execute
		(
			AIVirtualCard tagOwner, AIVirtualField field,
			List<int> playPtn, AISituationInfo situation = null
		)
		{
			base.Execute(tagOwner, field, playPtn, situation);

			// The flags are only ever set to true, so running this twice has the same effect as
			// running it once.
			switch (Skill)
			{
			case AIScriptTokenArgType.KILLER:
				tagOwner.IsKiller = true;
				break;
			case AIScriptTokenArgType.MEDUSA:
				tagOwner.IsDestroyWhenAttack = true;
				break;
			case AIScriptTokenArgType.DRAIN:
				tagOwner.IsDrain = true;
				break;
			case AIScriptTokenArgType.GUARD:
				tagOwner.IsGuard = true;
				break;
			// These types are recognized but change nothing in the simulation, and neither does
			// any type not listed.
			case AIScriptTokenArgType.SNEAK:
            case AIScriptTokenArgType.QUICK:
			case AIScriptTokenArgType.RUSH:
			case AIScriptTokenArgType.DAMAGE_CLIP:
			case AIScriptTokenArgType.DAMAGE_CUT:
			case AIScriptTokenArgType.SKILL_DAMAGE:
			case AIScriptTokenArgType.NOT_BE_ATTACKED:
                // シミュレーション不用
                break;
			}
		}
	}
}
