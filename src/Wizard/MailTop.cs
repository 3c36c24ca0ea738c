using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The answer of the present box: the presents waiting and the ones already received.
	/// </summary>
	public class MailTop : HeaderData
	{
		public MailDataDetail data = new MailDataDetail();
	}

	public class MailDataDetail
	{
		public List<MailData> mail_data_list = new List<MailData>();
		public List<MailData> mail_history_list = new List<MailData>();
	}

	/// <summary>
	/// One present: its message and reward, when it came and until when it may be received.
	/// </summary>
	public class MailData
	{
		public int mail_id;
		public string message = "";
		public int reward_type;
		public long RewardUserGoodsId;
		public long reward_count;
		public int item_type;
		public int sys_type;
		public string url = "";
		public bool is_has_read;
		public string create_time = "";
		public int limit_type;
		public long reward_limit_time;

		/// <summary>
		/// Reads the present's id, message and reward from its row.
		/// </summary>
		public MailData(JsonData mail)
		{
			if (mail == null || !mail.IsObject)
			{
				return;
			}
			if (mail.Keys.Contains("present_id")) { mail_id = mail["present_id"].ToInt(); }
			if (mail.Keys.Contains("message")) { message = mail["message"].ToString(); }
			if (mail.Keys.Contains("reward_type")) { reward_type = mail["reward_type"].ToInt(); }
			if (mail.Keys.Contains("reward_detail_id")) { RewardUserGoodsId = mail["reward_detail_id"].ToLong(); }
			if (mail.Keys.Contains("reward_count")) { reward_count = mail["reward_count"].ToLong(); }
		}
	}
}
