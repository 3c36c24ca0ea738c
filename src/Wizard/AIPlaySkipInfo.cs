using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A card the AI should hold back until other cards have acted, and, for PlaySkipWithEvo, the
	/// evolution that must come first.
	/// </summary>
	public class AIPlaySkipInfo
	{
		private readonly List<AIPlaySkipWithEvo> _evoConditions;
		private readonly AIVirtualCard _owner;
		private readonly List<int> _playPtn;

		public AIVirtualCard Owner
		{
			get { return _owner; }
		}

		public AIPlaySkipInfo(AIVirtualCard owner, List<int> playPtn, List<AIPlaySkipWithEvo> evoConditions)
		{
			_owner = owner;
			_playPtn = playPtn;
			_evoConditions = evoConditions;
		}

		/// <summary>
		/// Whether evolving the card before the play is what the tags ask for; with no evolution
		/// asked for, no evolution is legal.
		/// </summary>
		public bool IsEvoCardLegal(AIVirtualCard evoCard)
		{
			if (_evoConditions == null || _evoConditions.Count == 0)
			{
				return evoCard == null;
			}
			if (evoCard == null)
			{
				return false;
			}
			for (int i = 0; i < _evoConditions.Count; i++)
			{
				List<AIVirtualCard> legal = _evoConditions[i].GetFilteredTargets(new List<AIVirtualCard> { evoCard }, _owner, _playPtn, null, true);
				if (legal.IsNotNullOrEmpty())
				{
					return true;
				}
			}
			return false;
		}
	}
}
