/*
 * Decides whether a target card qualifies for this tag by matching it against the tag's filters,
 * passing the owner, play pattern and situation as context.
 */
using System;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
	/// <summary>
	/// 該当カードを足とする
	/// </summary>
	public class AIGetOn : AIFiltersArgument
	{
		#region 公開メソッド
		public AIGetOn(String text) : base(text)
		{
		}

		public Boolean CanGetOn(AIVirtualCard tagOwner, AIVirtualCard targetCard, List<Int32> playPtn, AISituationInfo situation)
		{
			return 	AIFilteringUtility.CheckMatchTargetFiltering(targetCard, null, this.Filters, playPtn, tagOwner, situation);
		}
		#endregion
	}
}
