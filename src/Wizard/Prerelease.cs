using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The prerelease period of the next card set: whether one runs (the pre-rotation format is
	/// open), when it ends and which card sets it covers.
	/// </summary>
	public class Prerelease
	{
		public enum eStatus
		{
			NONE = 0,
			PRE_ROTATION = 1,
		}

		/// <summary>The status values as some screens name them.</summary>
		public static class STATUS
		{
			public const eStatus NONE = eStatus.NONE;
			public const eStatus PRE_ROTATION = eStatus.PRE_ROTATION;
		}

		/// <summary>The status values as some screens name them.</summary>
		public static class PrereleaseStatus
		{
			public const eStatus None = eStatus.NONE;
			public const eStatus PreRotation = eStatus.PRE_ROTATION;
		}

		/// <summary>Set from the my page answer (pre_release_status).</summary>
		public static eStatus Status { get; set; }

		private static Prerelease _instance = new Prerelease();

		public static Prerelease Instance
		{
			get { return _instance; }
			set { _instance = value ?? new Prerelease(); }
		}

		/// <summary>When the prerelease ends (UTC text as the server sends times).</summary>
		public string EndTime { get; set; } = string.Empty;
		/// <summary>Whether free matches of the pre-rotation format are open.</summary>
		public bool IsEnableFreeMatch { get; set; }
		/// <summary>The card set the prerelease brings.</summary>
		public int NextCardSetId { get; set; }
		/// <summary>The card sets of the rotation format once the prerelease card set is out.</summary>
		public List<int> RotationCardSetList { get; set; } = new List<int>();
	}
}
