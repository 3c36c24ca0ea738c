/// <summary>
/// A side gets MultiplyCount of the token card CardId for each one a skill draws.
/// </summary>
public class TokenDrawModifier
{
	public int CardId { get; private set; }
	public int MultiplyCount { get; private set; }

	public TokenDrawModifier(int cardId, int multiplyCount)
	{
		CardId = cardId;
		MultiplyCount = multiplyCount;
	}
}
