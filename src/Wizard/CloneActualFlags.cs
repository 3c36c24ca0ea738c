using System;

namespace Wizard
{
	/// <summary>
	/// What a copy of the battle sides for a simulation takes over from the battle.
	/// </summary>
	[Flags]
	public enum CloneActualFlags
	{
		None = 0,
		Hand = 1,
		Field = 2,
		Deck = 4,
		All = Hand | Field | Deck,
	}
}
