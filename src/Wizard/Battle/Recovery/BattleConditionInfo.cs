/*
 * Splits one recovery JSON object into player and enemy condition parts and passes the same
 * in-play default flag to both.
 */
using LitJson;

namespace Wizard.Battle.Recovery
{
	public class BattleConditionInfo
	{
		public BattleConditionPlayerInfo PlayerInfo { get; private set; }

		public BattleConditionEnemyInfo EnemyInfo { get; private set; }

		public BattleConditionInfo(JsonData jsonData, bool useDefaultInPlayCardValue)
		{
			PlayerInfo = new BattleConditionPlayerInfo(jsonData["player"], useDefaultInPlayCardValue);
			EnemyInfo = new BattleConditionEnemyInfo(jsonData["enemy"], useDefaultInPlayCardValue);
		}
	}
}
