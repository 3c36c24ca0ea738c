using System.Collections;
using System.Collections.Generic;
using Wizard;

namespace Zenvalor
{
	/// <summary>
	/// The number of comments on each card, asked of the server once and kept until the card
	/// list closes.
	/// </summary>
	public class CardCommentNtManager
	{
		private static CardCommentNtManager _instance;

		private Dictionary<int, int> _commentNumDict = new Dictionary<int, int>();

		/// <summary>True while the numbers are being asked.</summary>
		public bool isGetingData { get; private set; }

		public static CardCommentNtManager GetInstance()
		{
			if (_instance == null)
			{
				_instance = new CardCommentNtManager();
			}
			return _instance;
		}

		public IEnumerator sendGetCardCommentNumCoroutine()
		{
			isGetingData = true;
			CardCommentNumTask task = new CardCommentNumTask();
			task.SetParameter();
			yield return Cute.Toolbox.NetworkManager.Connect(task, result =>
			{
				_commentNumDict = task.CommentNumDict;
			});
			isGetingData = false;
		}

		public int GetCommentNum(int cardId)
		{
			int commentNum;
			return _commentNumDict.TryGetValue(cardId, out commentNum) ? commentNum : 0;
		}

		public void Clear()
		{
			_commentNumDict.Clear();
		}
	}
}
