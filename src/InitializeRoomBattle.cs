/*
 * Room battle setup response with a deck-usage flag, lottery tweet dialog settings and a nested
 * result that pairs a class id with an event battle outcome.
 */
using Wizard;
using Wizard.Net;
using LitJson;

public class InitializeRoomBattle : HeaderData
{
    public bool IsUsedDeck { get; set; }
    /// <summary>
    /// Initialized so the lottery settings are not null right after construction.
    /// </summary>
    public LotteryDataInRoom LotteyDataInRoom { get; set; } = new LotteryDataInRoom();

    public class Result
    {
        public Result(int classId, EventBattleResult result)
        {
            _classId = classId;
            _result = result;
        }

        public int		_classId;
        public EventBattleResult	_result;
    }
	
	public class LotteryDataInRoom {
		public bool IsShowTweetDialog {get;set;}
		public string BannerNameOnTweetDialog {get;set;}
		
		public LotteryDataInRoom() {
			// The banner name starts empty rather than null, and the dialog flag defaults to
			// false.
			BannerNameOnTweetDialog = string.Empty;
		}
	}
}
