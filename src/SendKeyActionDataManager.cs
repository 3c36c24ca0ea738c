/// <summary>The key actions (turn end and the like) this side sent in the running battle.</summary>
public class SendKeyActionDataManager
{
}
