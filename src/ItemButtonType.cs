/// <summary>
/// Two button kinds for items: Normal at zero and Card.
/// </summary>
public enum ItemButtonType
{
	Normal,
	Card
}
