/*
 * Builds a chat entry from a voice cue name and a text id. When the id is a key in
 * Data.Master.EmoteWordDic, it is swapped for that entry's text.
 */
namespace Wizard
{
	public class NtShareChatMaster
	{
		//语音名字
		public string voice_cue_name = "";
		//文字id
		public string voice_text_id = "";

		public bool ishasEmoteText = false;

		public NtShareChatMaster(string[] columns)
		{
			int index = 0;
			voice_cue_name = columns[index++];
			voice_text_id = ConvEmoteMasterText(columns[index++]);
		}

		string ConvEmoteMasterText(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return "";
			}
			var EmoteWordDic = Data.Master.EmoteWordDic;
			string strValue = id;
			if (Data.Master.EmoteWordDic.ContainsKey(id))
			{
				strValue = EmoteWordDic[id];
				ishasEmoteText = true;
			}
			return strValue;
		}

		public string getChatText()
		{
			string strValue = "";
			// The flag is set during construction. Emote text is already the final string;
			// otherwise voice_text_id is still a key passed to Data.SystemText.Get.
			if (ishasEmoteText)
			{
				strValue = voice_text_id;
			}
			else
			{
				strValue = Data.SystemText.Get(voice_text_id);
			}
			return strValue;
		}
	}
}
