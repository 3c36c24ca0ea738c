/// <summary>
/// The result of receiving the present of one mail: which present, and the result code (1 when it
/// was received).
/// </summary>
public class MailResult
{
	public string present_id;
	public int result_code;
}
