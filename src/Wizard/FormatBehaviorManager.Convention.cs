namespace Wizard
{
	public static partial class FormatBehaviorManager
	{
		/// <summary>
		/// The rules for a deck of the format; a convention's deck list brings the convention's own.
		/// </summary>
		public static IFormatBehavior Create(Format format, ConventionDeckList conventionDeckList)
		{
			if (conventionDeckList == null)
			{
				return GetDefaultBehaviour(format);
			}
			return new ConventionFormatBehavior(format, conventionDeckList);
		}
	}
}
