/// <summary>
/// Reuses the base watch-mode operation handling for replays, but makes the select-object,
/// turn-end-ready and slide handlers do nothing and limits the state check and cancel to the player
/// side.
/// </summary>
public class ReplayOperationCollection : WatchOperationCollection
{
	public ReplayOperationCollection(NetworkReplayBattleMgr replayBattleMgr, OperateMgr operateMgr, NetworkBattleReceiver.ReceiveData receivedData, NetworkBattleData networkBattleData, bool isPlayer)
		: base(replayBattleMgr, operateMgr, receivedData, networkBattleData, isPlayer)
	{
	}

	public override void SelectObjectOperation()
	{
	}

	protected override void CheckStateAndCancel(PlayHandCardReflection networkPlayCardAction, InPlayCardReflection networkInPlayAction, bool isPlayer)
	{
		// When isPlayer is false, nothing is checked or cancelled; the base logic runs only for
		// the player's actions.
		if (isPlayer)
		{
			base.CheckStateAndCancel(networkPlayCardAction, networkInPlayAction, isPlayer);
		}
	}

	public override void TurnEndReady()
	{
	}

	public override void SlideObject()
	{
	}
}
