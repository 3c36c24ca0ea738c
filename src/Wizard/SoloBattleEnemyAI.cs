namespace Wizard
{
	/// <summary>
	/// The computer player of a battle played on this device alone (the tutorials' free battle):
	/// there is no connection whose loss would hold it.
	/// </summary>
	public class SoloBattleEnemyAI : EnemyAI
	{
		public override bool IsConnectNetwork
		{
			get { return true; }
		}
	}
}
