/*
 * Evaluates an expression and sets the maximum life of one leader. InitExpressions reads the side
 * and value expressions counted back from the end of the parsed list. Execute picks the leader
 * from the owner's point of view and applies the value truncated to int.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Sets a leader's maximum life: whose leader (ALLY or OPPONENT, seen from the owner) and the
	/// new maximum, at the places from the end a subclass gives.
	/// </summary>
	public class AISetMaxLife : AIScriptArgumentExpressions
	{
		protected AIScriptTokenArgType _side;
		protected AIPolishConvertedExpression _value;

		protected virtual int SIDE_OFFSET
		{
			get { return 2; }
		}

		protected virtual int VALUE_OFFSET
		{
			get { return 1; }
		}

		public AISetMaxLife(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			AIScriptTokenArgType side;
			// With the default offsets, the side is the second-to-last expression and the value is
			// the last; with three expressions these are indexes 1 and 2. Too few expressions, or
			// a side that is not a side word, leave NONE, and Execute then does nothing.
			_side = _exprList.Count >= SIDE_OFFSET && IsSideTokenArgType(_exprList[_exprList.Count - SIDE_OFFSET], out side) ? side : AIScriptTokenArgType.NONE;
			_value = _exprList.Count >= VALUE_OFFSET ? _exprList[_exprList.Count - VALUE_OFFSET] : null;
		}

		protected AIVirtualCard GetTargetLeader(AIVirtualCard tagOwner, AIVirtualField field)
		{
			switch (_side)
			{
			case AIScriptTokenArgType.ALLY:
				// ALLY means the owner's own side: an ally owner gets AllyClass, an opponent owner
				// gets EnemyClass.
				return tagOwner.IsAlly ? field.AllyClass : field.EnemyClass;
			case AIScriptTokenArgType.OPPONENT:
				return tagOwner.IsAlly ? field.EnemyClass : field.AllyClass;
			default:
				return null;
			}
		}

		public override void Execute(AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation = null)
		{
			AIVirtualCard leader = GetTargetLeader(tagOwner, field);
			if (leader == null || _value == null)
			{
				return;
			}
			leader.SetMaxLife((int)_value.EvalArg(tagOwner, playPtn, field, situation));
		}
	}
}
