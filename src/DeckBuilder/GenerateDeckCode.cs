namespace DeckBuilder
{
	/// <summary>
	/// The deck code last made for a deck, and the file of its QR code picture.
	/// </summary>
	public class GenerateDeckCode
	{
		public string deck_code = "";
		public string deck_qr_path = "";
	}
}
