/*
 * Fetches the mail list one page at a time and accumulates it into Data.MailTop. SetParameter
 * starts over at page 1 and arms a reset, while SetParameterToNextPage asks for the page after
 * LastPageRead. On a result of 1, Parse records the requested page as read and clears the lists if
 * a reset is pending. It then stores the server and local times, appends unread and history
 * entries, and re-sorts both lists newest first.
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
	/// メール一覧取得TASK
	/// </summary>
	/// 
	public class MailTopTask : BaseTask
	{
		/// <summary>
		/// Null until the first successful Parse or a SetToFirstPage call; the next-page request
		/// uses it to choose which page to ask for.
		/// </summary>
		public int?         LastPageRead            { get; private set; }

		public long ServerTime { get; private set; }

		public long RequestTime { get; private set; }

        /// <summary>
        /// The page number placed in the latest request. Parse copies it into LastPageRead only
        /// after a successful response, so a failed request does not advance paging.
        /// </summary>
        private int? _pageRequested ;

        /// <summary>
        /// Set by SetParameter and cleared by Parse once the lists are replaced, so only the first
        /// page of a sequence wipes earlier results and later pages append.
        /// </summary>
        private bool _resetData;

        private bool _isTutorial;

		public MailTopTask()
		{
			type = ApiType.Type.MailTop;

            LastPageRead = null; 
			
		}

		public void SetToFirstPage()
		{
			_pageRequested = 1;
			LastPageRead = 1;
		}



        public void SetParameter(bool isTutorial)
        {
            _isTutorial = isTutorial;

            type = isTutorial ? ApiType.Type.TutorialMailTop : ApiType.Type.MailTop;
            
            _pageRequested = 1;
            _resetData = true;

            var param = new MailTopTaskParam();
            param.page = _pageRequested.Value;
            Params = param;
        }

        public void SetParameterToNextPage()
        {
            if (LastPageRead.HasValue)
            {
            // Example: after page 2 has been read this asks for page 3, while LastPageRead stays 2
            // until Parse succeeds.
            _pageRequested = LastPageRead.Value + 1;

            var param = new MailTopTaskParam();
            param.page = _pageRequested.Value;
            Params = param;
            }
            else
            {
                // With no page read yet, this falls back to a full first-page request using the
                // tutorial flag from the last SetParameter call.
                SetParameter(_isTutorial);
            }
        }

        public class MailTopTaskParam : BaseParam
        {
            public int page;
        }


		protected override int Parse()
        {
			var result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            LastPageRead = _pageRequested;

            if (_resetData)
            {
                Data.MailTop.data = new MailDataDetail();
                Data.MailTop.data.mail_data_list = new List<MailData>();
                Data.MailTop.data.mail_history_list = new List<MailData>();

                _resetData = false;
            }

			// The server clock from the headers and whole seconds of Time.realtimeSinceStartup are
			// captured together at parse time.
			ServerTime = ResponseData["data_headers"]["servertime"].ToLong();
            //リアルタイム起動後の時間
			RequestTime = (long)Time.realtimeSinceStartup;

			JsonData mail_not_read = ResponseData["data"]["present_list"];

			for (int i = 0; i < mail_not_read.Count; i++)
			{
				var mail = mail_not_read[i];
				//新規メールで作成。
				MailData mailData = new MailData(mail);

				mailData.mail_id = (int)mail["present_id"];
				mailData.message = (string)mail["message"];
				mailData.reward_type = (int)mail["reward_type"];
                mailData.RewardUserGoodsId = mail["reward_detail_id"].ToLong();
                mailData.reward_count = mail["reward_count"].ToLong();
				mailData.sys_type = mail["msg_type"].ToInt();
				mailData.url = (string)mail["url"];
				//未読
				mailData.is_has_read = false;
				
				if (mailData.reward_type == (int)MailLogic.MY_GOODS.ITEM){
					mailData.item_type = (int)mail["item_type"];

				}

                mailData.create_time = ConvertTime.ToLocal(TimeUtil.CstToUtc((string) mail["create_time"]), ConvertTime.FORMAT.TIME_DATE_LONG);

                mailData.limit_type = (int)mail["present_limit_type"];
                mailData.reward_limit_time = mail["reward_limit_time"].ToLong();

                // Entries are appended, so across pages the list keeps growing until the next
                // reset.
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
				// The sort covers the whole accumulated list, so entries from earlier pages are
				// re-ordered together with the new ones by descending create_time string.
				Data.MailTop.data.mail_data_list.Sort(delegate(MailData a, MailData b)
				{
					return string.Compare(b.create_time, a.create_time);
				});
			}

			if (Data.MailTop.data.mail_history_list != null){
				Data.MailTop.data.mail_history_list.Sort(delegate(MailData a, MailData b)
				{
					return string.Compare(b.create_time, a.create_time);
				});
			}

			return result;
		}
	}

}
