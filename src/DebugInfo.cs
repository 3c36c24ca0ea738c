/// <summary>
/// Settings kept across a software reset of the game.
/// </summary>
public class DebugInfo
{
	public static readonly DebugInfo Info = new DebugInfo();

	/// <summary>After the reset the title goes on as if its start button were pressed.</summary>
	public bool autoTitleStart;
}
