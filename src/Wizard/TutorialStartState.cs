namespace Wizard
{
	/// <summary>
	/// Where the player's tutorial stands (the tutorial step of the load answer).
	/// </summary>
	public enum TutorialStartState
	{
		START = 0,
		END = 100,
	}
}
