namespace Wizard
{
	/// <summary>
	/// Situations in which a card acts against another card.
	/// </summary>
	public static class AIActionType
	{
		public const AIOperationType CARD = AIOperationType.ATTACK;
	}
}
