namespace Wizard
{
	/// <summary>
	/// A buff an action gives a card: all of it, and the part that ends with the attack.
	/// </summary>
	public class AISimulationBuffInfo
	{
		public int TempAttackBuff { get; set; }
		public int TempLifeBuff { get; set; }
		public int TotalAttackBuff { get; set; }
		public int TotalLifeBuff { get; set; }

		public AISimulationBuffInfo(int tempAttackBuff, int tempLifeBuff, int totalAttackBuff, int totalLifeBuff)
		{
			TempAttackBuff = tempAttackBuff;
			TempLifeBuff = tempLifeBuff;
			TotalAttackBuff = totalAttackBuff;
			TotalLifeBuff = totalLifeBuff;
		}
	}
}
