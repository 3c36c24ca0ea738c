using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// One emotion of a leader skin, from a row of the skin's emote table: the emotion's id, the
	/// voice it speaks and the motion it plays.
	/// </summary>
	public class Emotion
	{
		public int emotion_id;
		public string voice_id = "";
		public int motion_id;

		public Emotion(IList<string> row)
		{
			emotion_id = row.Count > 0 && row[0].Length > 0 ? int.Parse(row[0]) : 0;
			voice_id = row.Count > 1 ? row[1] : "";
			motion_id = row.Count > 2 && row[2].Length > 0 ? int.Parse(row[2]) : 0;
		}
	}
}
