namespace Wizard
{
	/// <summary>
	/// The kinds of action a simulated situation is weighed as.
	/// </summary>
	public static class EvaluateType
	{
		public const AIOperationType Attack = AIOperationType.ATTACK;
		public const AIOperationType Evolve = AIOperationType.EVOLVE;
		public const AIOperationType Play = AIOperationType.PLAY;
	}
}
