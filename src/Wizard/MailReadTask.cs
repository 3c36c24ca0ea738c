/*
 * Marks presents as read or deleted and rebuilds the mail caches from the reply. SetParameter
 * picks the tutorial or normal endpoint and sends the present ids with a state such as MAIL_READ
 * or MAIL_DELETE. Parse replaces Data.ReadMail and Data.MailTop with new objects, rewinds the
 * shared mail top task to its first page and records the received totals and goods counts. It then
 * fills the unread and history lists, sorts both newest first and updates tutorial progress.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Cute;

namespace Wizard
{
	/// <summary>
	/// メール取得TASK
	/// </summary>
	/// 
	public class MailReadTask : BaseTask
	{
        public const int MAIL_READ = 1;
		public const int MAIL_DELETE = 3;

		public MailReadTask(int state)
		{
			type = ApiType.Type.MailRead;
        }


		public void SetParameter(string[] present_id_array, int state,bool isTutorial){

			// This overwrites the request type set by the constructor on every call, so the
			// isTutorial flag decides the endpoint.
			type = isTutorial ? ApiType.Type.TutorialMailRead : ApiType.Type.MailRead;

			var param = new MailReadTaskParam();
			param.present_id_array = present_id_array;
			param.state = state;
			Params = param;
		}

		public class MailReadTaskParam : BaseParam
		{
			public string[] present_id_array;
			public int state;
		}
    
        protected override int Parse()
        {
			var result = base.Parse();
            if (result != 1) { return result; }

			Data.ReadMail.data = new ReadMailDetail();
			Data.ReadMail.data.total_recieve_count_list = new List<ReceivedReward>();

			// SetToFirstPage sets the mail top task's requested and last-read page to 1. A later
			// next-page request on that task therefore continues from page 2 into the freshly
			// emptied lists created here.
			GameMgr.GetIns().GetMailTopTask().SetToFirstPage();			Data.MailTop.data = new MailDataDetail();
			Data.MailTop.data.mail_data_list = new List<MailData>();
			Data.MailTop.data.mail_history_list = new List<MailData>();

			JsonData total_count_data = ResponseData["data"]["total_receive_count_list"];

			for (int i = 0;i<total_count_data.Count; i++){
				
				ReceivedReward rcReward = new ReceivedReward(total_count_data[i]);

				Data.ReadMail.data.total_recieve_count_list.Add(rcReward);
			
			}
			PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

			Data.ReadMail.data.is_unreceived_present = ResponseData["data"]["is_unreceived_present"].ToBoolean();

			JsonData read_mail_data = ResponseData["data"]["present_list"];

			for (int i = 0; i < read_mail_data.Count; i++)
			{
				var mail = read_mail_data[i];
				//新規メールで作成。
				MailData mailData = new MailData(mail);

				mailData.mail_id = (int)mail["present_id"];
				mailData.message = (string)mail["message"];
				mailData.reward_type = (int)mail["reward_type"];
                mailData.RewardUserGoodsId = mail["reward_detail_id"].ToLong();
				mailData.reward_count = mail["reward_count"].ToInt();
				mailData.sys_type = mail["msg_type"].ToInt();
				mailData.url = (string)mail["url"];
                //削除した場合は、履歴に移行するので　既読ではなくなる
				mailData.is_has_read = false;
				
				// Only item rewards read item_type; other reward types keep the value left by the
				// MailData constructor.
				if (mailData.reward_type == (int)MailLogic.MY_GOODS.ITEM){
					mailData.item_type = (int)mail["item_type"];

				}
                
				// create_time is converted from CST to UTC and then into a local long-format
				// string, and that string is what the sorts below compare.
				mailData.create_time = ConvertTime.ToLocal(TimeUtil.CstToUtc((string)mail["create_time"]), ConvertTime.FORMAT.TIME_DATE_LONG);

                // Limit type and limit time are read only for unread presents; history entries
                // leave both fields as constructed.
                mailData.limit_type = (int)mail["present_limit_type"];
                mailData.reward_limit_time = mail["reward_limit_time"].ToLong();

                Data.MailTop.data.mail_data_list.Add(mailData);

			}

			JsonData mail_history = ResponseData["data"]["present_history_list"];

			for (int i = 0; i < mail_history.Count; i++)
			{
				var mail = mail_history[i];
				//新規メールで作成。
				MailData mailData = new MailData(mail);

				mailData.mail_id = (int)mail["present_id"];
				mailData.message = (string)mail["message"];
				mailData.reward_type = (int)mail["reward_type"];
                mailData.RewardUserGoodsId = mail["reward_detail_id"].ToLong();
				mailData.reward_count = mail["reward_count"].ToInt();
				mailData.sys_type = mail["msg_type"].ToInt();
				mailData.url = (string)mail["url"];
				//履歴は　既読
				mailData.is_has_read = true;
				
				if (mailData.reward_type == (int)MailLogic.MY_GOODS.ITEM){
					mailData.item_type = (int)mail["item_type"];

				}
				mailData.create_time = ConvertTime.ToLocal(TimeUtil.CstToUtc((string)mail["create_time"]), ConvertTime.FORMAT.TIME_DATE_LONG);
                
				Data.MailTop.data.mail_history_list.Add(mailData);

			}

			if (Data.MailTop.data.mail_data_list != null){
				Data.MailTop.data.mail_data_list.Sort(delegate(MailData a, MailData b)
				{
					// The arguments are swapped, so the list ends up in descending string order of
					// create_time.
					return string.Compare(b.create_time, a.create_time);
				});
			}

			if (Data.MailTop.data.mail_history_list != null){
				Data.MailTop.data.mail_history_list.Sort(delegate(MailData a, MailData b)
				{
					return string.Compare(b.create_time, a.create_time);
				});
			}

			//チュートリアル
			Data.Load.data._userTutorial.Update(ResponseData["data"]);

			return result;
		}
	}

}
