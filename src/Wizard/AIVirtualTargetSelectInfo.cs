using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A choice of targets an action asks for: how many, out of which cards, and of what kind.
	/// </summary>
	public class AIVirtualTargetSelectInfo
	{
		public int SelectCount { get; private set; }

		public List<AIVirtualCard> Candidates { get; private set; }

		public TargetSelectType Type { get; private set; }

		/// <summary>Whether fewer than SelectCount cards may be chosen.</summary>
		public bool IsAllowLess { get; private set; }

		public AIVirtualTargetSelectInfo(int selectCount, List<AIVirtualCard> candidates, TargetSelectType type, bool isAllowLess)
		{
			SelectCount = selectCount;
			Candidates = candidates ?? new List<AIVirtualCard>();
			Type = type;
			IsAllowLess = isAllowLess;
		}
	}
}
