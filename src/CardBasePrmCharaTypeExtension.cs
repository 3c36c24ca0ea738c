/// <summary>What kind of card a card type is: a follower, an amulet or a spell.</summary>
public static class CardBasePrmCharaTypeExtension
{
	public static bool IsFollowerCard(this CardBasePrm.CharaType type)
	{
		return type == CardBasePrm.CharaType.NORMAL || type == CardBasePrm.CharaType.EVOLUTION;
	}

	public static bool IsAmuletCard(this CardBasePrm.CharaType type)
	{
		return type == CardBasePrm.CharaType.FIELD || type == CardBasePrm.CharaType.CHANT_FIELD;
	}

	public static bool IsSpellCard(this CardBasePrm.CharaType type)
	{
		return type == CardBasePrm.CharaType.SPELL;
	}
}
