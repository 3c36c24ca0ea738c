using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Sets a leader's maximum life when a card passing the trigger filters survives damage:
	/// trigger filters, the side, then the new maximum.
	/// </summary>
	public class AISurvivedSetMaxLife : AISetMaxLife
	{
		private List<AIScriptTokenBase> _triggerFilters;

		public AISurvivedSetMaxLife(string text) : base(text) { }

		protected override void InitExpressions(string text)
		{
			base.InitExpressions(text);
			_triggerFilters = GetFilters(_exprList.GetRange(0, System.Math.Max(0, _exprList.Count - SIDE_OFFSET)));
		}

		public void CheckTriggerCardAndExecute(List<AIVirtualCard> survivors, AIVirtualCard tagOwner, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			if (survivors == null)
			{
				return;
			}
			for (int i = 0; i < survivors.Count; i++)
			{
				if (survivors[i].DamagedIncrement > 0 && AIFilteringUtility.CheckMatchTargetFiltering(survivors[i], null, _triggerFilters, playPtn, tagOwner, situation))
				{
					Execute(tagOwner, field, playPtn, situation);
					return;
				}
			}
		}
	}
}
