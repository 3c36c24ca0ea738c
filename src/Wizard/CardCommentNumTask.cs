using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Asks the number of comments posted on each card; cards nobody commented on are left out.
	/// </summary>
	public class CardCommentNumTask : BaseTask
	{
		public class CardCommentNumTaskParam : BaseParam
		{
		}

		/// <summary>Card id to its number of comments.</summary>
		public Dictionary<int, int> CommentNumDict { get; private set; }

		public CardCommentNumTask()
		{
			type = ApiType.Type.CardCommentNum;
			CommentNumDict = new Dictionary<int, int>();
		}

		public void SetParameter()
		{
			Params = new CardCommentNumTaskParam();
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
			{
				return ret;
			}
			LitJson.JsonData list = ResponseData["data"]["comment_num_list"];
			foreach (string key in list.Keys)
			{
				CommentNumDict[int.Parse(key)] = list[key].ToInt();
			}
			return ret;
		}
	}
}
