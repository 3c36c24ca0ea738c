using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The rules of each deck format. Rotation and the rotation to come share the rotation rules;
	/// sealed has its own; unlimited's rules hold for every other format, which draws on all cards.
	/// </summary>
	public static partial class FormatBehaviorManager
	{
		private static readonly IFormatBehavior s_Rotation = new RotationFormatBehavior();
		private static readonly IFormatBehavior s_Unlimited = new UnlimitedFormatBehavior();
		private static readonly IFormatBehavior s_Sealed = new SealedFormatBehavior();

		public static IFormatBehavior GetDefaultBehaviour(Format format)
		{
			switch (format)
			{
			case Format.Rotation:
			case Format.PreRotation:
				return s_Rotation;
			case Format.Sealed:
				return s_Sealed;
			default:
				return s_Unlimited;
			}
		}

		public static string GetFormatName(Format format)
		{
			return GetDefaultBehaviour(format).Name;
		}
	}
}
