namespace Convention
{
	/// <summary>
	/// The offline convention: whether the game is in its convention mode, entered from the arena
	/// menu or a convention room and left when the player goes back to the my page.
	/// </summary>
	public static class Offline
	{
		public static bool IsConventionMode { get; set; }
	}
}
