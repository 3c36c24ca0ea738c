/// <summary>
/// 送信したフレンド一覧データ
/// </summary>
public class SendFriendApplyInfo : HeaderData
{
	public SendFriendApplyInfoDetail data;
	
	/// <summary>
	/// Replaces data with a new detail whose applyList starts empty.
	/// </summary>
	public void Initizalize() {
		data = new SendFriendApplyInfoDetail();
	}

}
