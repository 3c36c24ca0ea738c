/*
 * Plain data for one Menu entry: the ranking type, the format that selects its icon, and the
 * SystemText id for its title.
 */
namespace Wizard.UI.Ranking
{
	public class RankingMenuItemInitParam
	{
		public RankingUI.RANKING_TYPE RankingType { get; set; }

		public Format Format { get; set; }

		public string TextId { get; set; }
	}
}
