namespace Wizard
{
	/// <summary>
	/// Other names of the deck formats (the standard format is Rotation).
	/// </summary>
	public static class FormatType
	{
		public const Format STANDARD = Format.Rotation;
	}
}
