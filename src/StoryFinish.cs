/// <summary>
/// HeaderData subclass carrying a StoryFinishDetail payload in its data field.
/// </summary>
public class StoryFinish : HeaderData
{
	public StoryFinishDetail data;
}
