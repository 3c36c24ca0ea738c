/// <summary>
/// Holds whether two-pick uses premium cards, and the sleeve ids for two-pick and sealed play.
/// </summary>
public class ChallengeConfig
{
	public bool UseTwoPickPremiumCard
	{
		get;
		set;
	}

	public long TwoPickSleeveId
	{
		get;
		set;
	}

	public long SealedSleeveId
	{
		get;
		set;
	}

}
