/*
 * Requests one vote's details by vote_id. On success, it replaces the shared vote info with a new
 * object filled from the reply: the voted flag, an optional name, the title, content and share
 * texts, and a map from target ID to target name.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Wizard;


namespace Wizard
{
	public class VoteDataTask : BaseTask
	{
	//	int vote_id                     投票ID

		public VoteDataTask()
		{
			type = ApiType.Type.VoteData;
		}

		public void SetParameter(int vote_id)
		{
			var p = new VoteDataTaskParam();
			p.vote_id = vote_id;
			Params = p;
		}

		public class VoteDataTaskParam : BaseParam
		{
			public int vote_id;
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if(ret != (int)ApiType.Code.Success)
			{
				return ret;
			}

			// A new object is created on every successful parse, so values from a previous vote
			// never carry over.
			Data.VoteInfo = new VoteData();
			Data.VoteInfo.is_vote = ResponseData["data"]["is_vote"].ToBoolean();

			// vote_name is optional; when the key is absent, the field keeps the new object's
			// default.
			if (ResponseData["data"].Keys.Contains("vote_name"))
			{
				Data.VoteInfo.vote_name = ResponseData["data"]["vote_name"].ToString();
			}

			var voteInfo = ResponseData["data"]["vote_info"];

			Data.VoteInfo.title_text         = (voteInfo["title_text"        ]).ToString();
			// The literal two-character sequence "/n" becomes a real newline in both content
			// texts; the other text fields are copied unchanged.
			Data.VoteInfo.before_content_text= (voteInfo["before_content_text"]).ToString().Replace("/n","\n");
			Data.VoteInfo.after_content_text = (voteInfo["after_content_text"]).ToString().Replace("/n","\n");
			Data.VoteInfo.tweet_text         = (voteInfo["tweet_text"        ]).ToString();
			Data.VoteInfo.tweet_tag          = (voteInfo["tweet_tag"         ]).ToString();
			Data.VoteInfo.tweet_url          = (voteInfo["tweet_url"         ]).ToString();
			Data.VoteInfo.tweet_image        = (voteInfo["tweet_image"       ]).ToString();

			var voteTargetList = ResponseData["data"]["vote_list"];
			// Filled with Add, so a repeated target_id throws and stops parsing; targets 1 and 2
			// give {1: first name, 2: second name}.
			Data.VoteInfo.vote_target_list = new Dictionary<int, string>();
			for(int i=0; i<voteTargetList.Count; i++)
			{
				Data.VoteInfo.vote_target_list.Add((voteTargetList[i]["target_id"]).ToInt(), (voteTargetList[i]["vote_name"]).ToString());
			}

			return ret;
		}
	}
}
