/// <summary>
/// HeaderData subclass carrying a PracticeFinishDetail payload in its data field.
/// </summary>
public class PracticeFinish : HeaderData
{
	public PracticeFinishDetail data;
}
