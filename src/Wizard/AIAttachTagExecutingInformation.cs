/*
 * Pairs a situation with a map from provider cards to the attach-tag receiver entries they hand
 * out, and can list the providers that have any random-select entry.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIAttachTagExecutingInformation
	{
		public AISituationInfo Situation { get; private set; }

		public Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> ProviderAndAttachTagList { get; private set; }

		public AIAttachTagExecutingInformation(AISituationInfo situation, Dictionary<AIVirtualCard, List<AIAttachTagReceiverInformation>> attachTagInfos)
		{
			Situation = situation;
			ProviderAndAttachTagList = attachTagInfos;
		}

		/// <summary>
		/// Returns null rather than an empty list when the map is null or empty or no provider
		/// qualifies. Each provider is added at most once, because the inner loop stops at its
		/// first RANDOM_SELECT or RANDOM_MULTI_SELECT entry.
		/// </summary>
		public List<AIVirtualCard> FindRandomSelectAttachTag()
		{
			List<AIVirtualCard> result = null;
			if (ProviderAndAttachTagList == null || ProviderAndAttachTagList.Count <= 0)
			{
				return null;
			}
			foreach (AIVirtualCard key in ProviderAndAttachTagList.Keys)
			{
				List<AIAttachTagReceiverInformation> receiverInfos = ProviderAndAttachTagList[key];
				foreach (AIAttachTagReceiverInformation item in receiverInfos)
				{
					if (item.SelectType == AIScriptTokenArgType.RANDOM_SELECT || item.SelectType == AIScriptTokenArgType.RANDOM_MULTI_SELECT)
					{
						result = AIParamQuery.AddElementToList(key, result, false);
						break;
					}
				}
			}
			return result;
		}
	}
}
