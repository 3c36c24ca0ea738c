/*
 * Fills the labels of one ranking row, one plate per scroll view item, from a
 * ChallangeMasterRankingInfo.
 */
using UnityEngine;

namespace Wizard {
	public class ChallangeRankingPlate : MonoBehaviour {
		[SerializeField]
		private UILabel _seasonLabel;
		[SerializeField]
		private UILabel _seasonPeriodLabel;
		[SerializeField]
		private UILabel _compleCountLabel;
		[SerializeField]
		private UILabel _rankingOrderLabel;

		public void Initialize (ChallangeMasterRankingInfo info) {
			var systemText = Data.SystemText;

			_seasonLabel.text = info.SeasonName;
			// The season period comes from the "Arena_0132" text with the begin and end times
			// passed as its arguments. The completion count and order are converted to strings.
			_seasonPeriodLabel.text = systemText.Get("Arena_0132", info.BeginTime, info.EndTime);
			_compleCountLabel.text = systemText.Get("Arena_0135", info.CompleteCount.ToString());
			_rankingOrderLabel.text = info.Order.ToString();
		}
	}
}
