/*
 * Holds one share-event setting row: integer activity_id followed by the background, character
 * picture and title picture names, read in that column order.
 */
using UnityEngine;

namespace Wizard
{
	public class NtShareEventSettingMaster
	{
		//活动ID
		public int activity_id;
		//背景
		public string bg_name = "";
		//人物图
		public string character_pic_id = "";
		//标题图
		public string title_pic_name = "";

		public NtShareEventSettingMaster(string[] columns)
		{
			int index = 0;
			activity_id = int.Parse(columns[index++]);
			bg_name = columns[index++];
			character_pic_id = columns[index++];
			title_pic_name = columns[index++];
		}
	}
}
