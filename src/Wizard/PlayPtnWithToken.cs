using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// A play pattern together with the ids of the tokens its cards bring into play.
	/// </summary>
	public class PlayPtnWithToken
	{
		public List<int> PlayPtn { get; private set; }

		public List<int> TokenIds { get; private set; }

		public PlayPtnWithToken(List<int> playPtn, List<int> tokenIds)
		{
			PlayPtn = playPtn ?? new List<int>();
			TokenIds = tokenIds ?? new List<int>();
		}
	}
}
