namespace Wizard
{
	/// <summary>
	/// One row of an AI emote file: on which event (an AIEmoteCmdType name), the emote sent, and in
	/// percent how often.
	/// </summary>
	public class AIEmoteDataAsset
	{
		private const int COMMAND_INDEX = 0;
		private const int EMOTION_INDEX = 1;
		private const int RATE_INDEX = 2;

		public AIEmoteCmdType CommandType { get; private set; }
		public bool IsValid { get; private set; }
		public ClassCharaPrm.EmotionType EmotionType { get; private set; }
		public int Rate { get; private set; }

		public AIEmoteDataAsset(string[] columns)
		{
			AIEmoteCmdType command;
			ClassCharaPrm.EmotionType emotion;
			IsValid = columns.Length > EMOTION_INDEX
				&& AIScriptParser.TryParseEnum(columns[COMMAND_INDEX], out command)
				&& AIScriptParser.TryParseEnum(columns[EMOTION_INDEX], out emotion);
			if (IsValid)
			{
				AIScriptParser.TryParseEnum(columns[COMMAND_INDEX], out command);
				AIScriptParser.TryParseEnum(columns[EMOTION_INDEX], out emotion);
				CommandType = command;
				EmotionType = emotion;
			}
			Rate = columns.Length > RATE_INDEX ? AIScriptParser.ParseInt(columns[RATE_INDEX]) : 100;
		}
	}
}
