/// <summary>
/// A card that stands for nothing but one more card in a cemetery (skills that raise the
/// cemetery's count put these there). It has no data, costs nothing and has no life.
/// </summary>
public class NullBattleCard : BattleCardBase
{
	public NullBattleCard(bool isPlayer)
		: base(new BuildInfo(0, isPlayer, null, null, null, null, -1, null, null, null, true))
	{
	}

	public override CardBasePrm.CharaType CharType { get { return CardBasePrm.CharaType.NONE; } }
	public override int BaseCost { get { return 0; } }
	public override int BaseAtk { get { return 0; } }
	public override int BaseMaxLife { get { return 0; } }
}
