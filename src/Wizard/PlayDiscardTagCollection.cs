namespace Wizard
{
	/// <summary>
	/// Cards the owner makes its side discard when it is played.
	/// </summary>
	public class PlayDiscardTagCollection : TagCollection
	{
		public PlayDiscardTagCollection() { }

		private PlayDiscardTagCollection(PlayDiscardTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new PlayDiscardTagCollection(this);
		}
	}
}
