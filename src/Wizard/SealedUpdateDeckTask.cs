/*
 * Sends a sealed deck as two arrays of original card ids. On success, it refreshes SealedData's
 * card info and deck-completed state.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// シールドバトル デッキ更新タスク
	/// </summary>
	public class SealedUpdateDeckTask : BaseTask
	{
		/// <summary>
		/// Positions in the sent array of arrays; Max sets its length to 2.
		/// </summary>
		private enum eArrayIndex
		{
			AcquiredCard,	// 入手済みカード
			PhantomCard,	// 幻想のカード
			Max
		}

		public class Param : BaseParam
		{
			public int[][] card_id_array;

			public Param(int[][] cardIdArray)
			{
				card_id_array = cardIdArray;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="cardList"></param>
		public SealedUpdateDeckTask(List<int> cardList)
		{
			type = ApiType.Type.ArenaSealedUpdateDeck;

			var acquiredCardList = new List<int>();
			var phantomCardList = new List<int>();
			SealedData sealedData = Data.ArenaData.SealedData;
			// Each deck card is looked up in SealedData, and its OriginalCardId goes to the
			// phantom array when IsPhantom is set, otherwise to the acquired array. For example,
			// acquired a, phantom b and acquired c become [[a,c],[b]], with order kept inside each
			// array.
			for (int i = 0; i < cardList.Count; ++i)
			{
				var cardInfo = sealedData.GetSealedCardInfo(cardList[i]);
				int originalCardId = cardInfo.OriginalCardId;
				if (!cardInfo.IsPhantom)
				{
					acquiredCardList.Add(originalCardId);
				}
				else
				{
					phantomCardList.Add(originalCardId);
				}
			}

			int[][] cardIdArray = new int[(int)eArrayIndex.Max][];
			cardIdArray[(int)eArrayIndex.AcquiredCard] = acquiredCardList.ToArray();
			cardIdArray[(int)eArrayIndex.PhantomCard] = phantomCardList.ToArray();

			Params = new Param(cardIdArray);
		}

		protected override int Parse()
		{
			int ret = base.Parse();
			if (ret != 1)
			{
				return ret;
			}

			JsonData data = ResponseData["data"];
			SealedData sealedData = Data.ArenaData.SealedData;
			sealedData.SetSealedCardInfo(data, false);
			sealedData.SetDeckCompleted(data);

			return ret;
		}
	}
}
