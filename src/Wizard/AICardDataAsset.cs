using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One row of an AI card file: the card's id and name, how many copies an AI deck holds, whether
	/// the common entry of the card is used as well, then one cell a tag written as
	/// "Type;Condition;Arguments".
	/// </summary>
	public class AICardDataAsset
	{
		/// <summary>
		/// The words of one tag as they are written.
		/// </summary>
		public class TagText
		{
			public string Type { get; private set; }
			public string Condition { get; private set; }
			public string Arg { get; private set; }

			public TagText(string type, string condition, string arg)
			{
				Type = type ?? string.Empty;
				Condition = condition ?? string.Empty;
				Arg = arg ?? string.Empty;
			}

			/// <summary>
			/// The tag the words describe; null when its type is unknown.
			/// </summary>
			public AIPlayTag CreateTag()
			{
				return AIPlayTagInitializingUtility.CreateAIPlayTagFromWords(Type, Condition, Arg);
			}
		}

		public const char TAG_CELL_SEPARATOR = ';';

		private const int CARD_ID_INDEX = 0;
		private const int CARD_NAME_INDEX = 1;
		private const int CARD_NUM_INDEX = 2;
		private const int USE_COMMON_INDEX = 3;
		private const int FIRST_TAG_INDEX = 4;

		public int CardID { get; private set; }
		public string CardName { get; private set; }
		public int CardNum { get; private set; }
		public bool UseCommon { get; private set; }
		public List<TagText> TagList { get; private set; }

		public AICardDataAsset(string[] columns)
		{
			CardID = columns.Length > CARD_ID_INDEX ? AIScriptParser.ParseInt(columns[CARD_ID_INDEX]) : 0;
			CardName = columns.Length > CARD_NAME_INDEX ? columns[CARD_NAME_INDEX] : string.Empty;
			CardNum = columns.Length > CARD_NUM_INDEX ? AIScriptParser.ParseInt(columns[CARD_NUM_INDEX]) : 0;
			UseCommon = columns.Length > USE_COMMON_INDEX && AIScriptParser.ParseInt(columns[USE_COMMON_INDEX]) > 0;
			TagList = new List<TagText>();
			for (int i = FIRST_TAG_INDEX; i < columns.Length; i++)
			{
				if (string.IsNullOrEmpty(columns[i]))
				{
					continue;
				}
				string[] words = columns[i].Split(new[] { TAG_CELL_SEPARATOR }, 3);
				TagList.Add(new TagText(words[0].Trim(), words.Length > 1 ? words[1].Trim() : string.Empty, words.Length > 2 ? words[2].Trim() : string.Empty));
			}
		}
	}
}
