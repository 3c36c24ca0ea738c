using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The AI's data for one card: its tags, and how many copies a deck holds.
	/// </summary>
	public class AICardData
	{
		public int CardId { get; private set; }
		public int CardNum { get; private set; }
		public List<AIPlayTag> TagList { get; private set; }

		public AICardData(AICardDataAsset asset, AICardDataAsset commonAsset)
		{
			CardId = asset.CardID;
			CardNum = asset.CardNum;
			TagList = new List<AIPlayTag>();
			AddTags(asset);
			if (commonAsset != null && commonAsset != asset)
			{
				AddTags(commonAsset);
			}
		}

		private void AddTags(AICardDataAsset asset)
		{
			for (int i = 0; i < asset.TagList.Count; i++)
			{
				AIPlayTag tag = asset.TagList[i].CreateTag();
				if (tag != null)
				{
					TagList.Add(tag);
				}
			}
		}
	}
}
