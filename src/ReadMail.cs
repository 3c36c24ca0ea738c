/// <summary>
/// HeaderData subclass carrying a ReadMailDetail payload in its data field.
/// </summary>
public class ReadMail : HeaderData
{
	public ReadMailDetail data;	
}
