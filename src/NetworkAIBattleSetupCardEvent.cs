/*
 * Overrides the network card-event setup so that registering card effects and card skills does
 * nothing, while the constructor passes its arguments unchanged to the base.
 */
using Cute;
using System.Collections.Generic;
using UniRx;

public class NetworkAIBattleSetupCardEvent : NetworkBattleSetupCardEvent
{
	/// <summary>
	/// All three arguments go straight to the base constructor, and this class keeps no state of
	/// its own.
	/// </summary>
	public NetworkAIBattleSetupCardEvent (BattleManagerBase manager, RegisterActionManager registerCardList, NetworkBattleData data)
        : base(manager, registerCardList, data){}

    //  カード効果登録
    public override void SetupCardEvent(BattleManagerBase mgr, RegisterActionManager actionManager, BattleCardBase card, List<RegisterUnapproved> registerUnapprovedList)
    {
        //  相手はコールしない
    }

    //  カードスキル効果登録
    public override void SetupCardSkillEvent(BattleCardBase card)
    {
        //  相手はコールしない
    }

}
