namespace Wizard
{
	/// <summary>
	/// The long and short names of a card set. Set 10000 is the basic set, 10001 and up the card packs.
	/// </summary>
	public class CardSetName
	{
		public const int BASIC_CARD_SET_ID = 10000;
		private const int CARD_PACK_ID_END = 20000;

		public string ID { get; private set; }
		public string LongName { get; private set; }
		public string ShortName { get; private set; }

		public int NumericId
		{
			get
			{
				int id;
				return int.TryParse(ID, out id) ? id : 0;
			}
		}

		public bool IsBasic { get { return NumericId == BASIC_CARD_SET_ID; } }
		public bool IsCardPack { get { return NumericId > BASIC_CARD_SET_ID && NumericId < CARD_PACK_ID_END; } }

		public CardSetName(string id, string longName, string shortName)
		{
			ID = id;
			LongName = longName;
			ShortName = shortName;
		}
	}
}
