/// <summary>
/// Wrapper whose Initizalize replaces data with a new SearchUserInfoDetail.
/// </summary>
public class SearchUserInfo : HeaderData
{
	
	public SearchUserInfoDetail data;
	
	public void Initizalize() {
		data = new SearchUserInfoDetail();
	}
}
