/*
 * Holds a played-together history list, initialised empty, beside the inherited header data.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
	public class PlayedTogetherInfo : HeaderData
	{
		public List<PlayedTogetherHistory> HistoryList = new List<PlayedTogetherHistory>();
		
		public PlayedTogetherInfo()
		{
		}
	}
}
