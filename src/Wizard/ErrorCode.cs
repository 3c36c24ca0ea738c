namespace Wizard
{
	/// <summary>
	/// Result codes of the server the screens handle themselves.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>The two players are not friends (any more).</summary>
		CODE_1557_FRIEND_NOT_FRIEND = 1557,
		/// <summary>The friend request is not there (any more).</summary>
		CODE_1559_FRIEND_APPLY_NOT_FOUND = 1559,
	}

	/// <summary>
	/// Ids of the error dialogs the client raises itself.
	/// </summary>
	public static class SystemErrorCode
	{
		/// <summary>The text holds a word that may not be used.</summary>
		public const string SE_NG_WORD_INCLUDE = "NG_WORD_INCLUDE";
	}
}
