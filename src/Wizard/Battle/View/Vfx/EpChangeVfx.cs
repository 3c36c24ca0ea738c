/*
 * Updates the EP display at once with the new usable EP, then plays an increase or decrease
 * animation and waits 0.1 seconds. During recovery nothing is registered.
 */
namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// EP変化演出
	/// </summary>
	public class EpChangeVfx : SequentialVfxPlayer
	{
		public EpChangeVfx(BattlePlayerBase battlePlayer, int oldUsableEpAmount, int newUsableEpAmount, int maxEp)
		{
			//リカバリー時は演出を飛ばす
			if (BattleManagerBase.GetIns().IsRecovery) return;

			//リカバリーでないときは普通に演出を再生する
			var evolveWaitTurn = battlePlayer.EvolveWaitTurnCount;
			// Example: old 3 and new 5 give +2 and play the increase animation. Old 5 and new 2
			// give -3, and the decrease animation gets 3.
			var changeValue = newUsableEpAmount - oldUsableEpAmount;
			//ターン更新を即時反映（更新開始時）
			//（コーチングでEPがブレてしまう現象への対応 #3739）
			Register(InstantVfx.Create(() =>
			{
				battlePlayer.StatusPanelControl.SetEp(evolveWaitTurn, newUsableEpAmount);
			}));
			//演出
			if (changeValue >= 0)
			{
				Register(battlePlayer.StatusPanelControl.PlayIncreaseUsableEpAnimation(oldUsableEpAmount, changeValue, maxEp));
			}
			else
			{
				Register(battlePlayer.StatusPanelControl.PlayDecreaseUsableEpAnimation(oldUsableEpAmount, -changeValue));
			}
			Register(WaitVfx.Create(0.1f));
		}
	}
}
