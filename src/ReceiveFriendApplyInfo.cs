/*
 * Wrapper whose Initizalize gives data a fresh ReceiveFriendApplyInfoDetail with an empty
 * applyList.
 */
using LitJson;

public class ReceiveFriendApplyInfo : HeaderData
{
	public ReceiveFriendApplyInfoDetail data;
	
	public void Initizalize() {
		data = new ReceiveFriendApplyInfoDetail();
	}
}
