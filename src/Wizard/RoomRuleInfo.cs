using System.Collections.Generic;
using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The rules the room battles offer now: the deck formats and two pick formats, with the
	/// end of the formats that are on for a time only.
	/// </summary>
	public class RoomRuleInfo
	{
		public List<Format> NormalRuleFormatList { get; private set; }
		public List<TwoPickFormat> TwoPickRuleFormatList { get; private set; }
		// 期間限定のフォーマットの終了時刻 (表示用)
		public Dictionary<Format, string> NormalRuleFormatEndTime { get; private set; }

		/// <summary>
		/// The formats every room has, until the server says otherwise.
		/// </summary>
		public RoomRuleInfo()
		{
			NormalRuleFormatList = new List<Format> { Format.Rotation, Format.Unlimited };
			TwoPickRuleFormatList = new List<TwoPickFormat> { TwoPickFormat.Normal };
			NormalRuleFormatEndTime = new Dictionary<Format, string>();
		}

		/// <summary>
		/// Reads room_rule_format_list (format and, for a limited one, end_time in China
		/// standard time) and room_rule_two_pick_format_list; a list missing keeps the default.
		/// </summary>
		public RoomRuleInfo(JsonData data) : this()
		{
			JsonData list;
			if (data.TryGetValue("room_rule_format_list", out list) && list != null && list.IsArray)
			{
				NormalRuleFormatList = new List<Format>();
				for (int i = 0; i < list.Count; i++)
				{
					Format format = (Format)list[i]["format"].ToInt();
					NormalRuleFormatList.Add(format);
					string endTime = list[i].GetValueOrDefault("end_time", "");
					if (!string.IsNullOrEmpty(endTime))
					{
						NormalRuleFormatEndTime[format] = ConvertTime.ToLocal(TimeUtil.CstToUtc(endTime), ConvertTime.FORMAT.TIME_DATE_LONG);
					}
				}
			}
			if (data.TryGetValue("room_rule_two_pick_format_list", out list) && list != null && list.IsArray)
			{
				TwoPickRuleFormatList = new List<TwoPickFormat>();
				for (int i = 0; i < list.Count; i++)
				{
					TwoPickRuleFormatList.Add((TwoPickFormat)list[i].ToInt());
				}
			}
		}
	}
}
