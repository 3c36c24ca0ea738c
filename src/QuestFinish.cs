/// <summary>
/// HeaderData subclass carrying a QuestFinishDetail payload in its data field.
/// </summary>
public class QuestFinish : HeaderData
{
	public QuestFinishDetail data;
}
