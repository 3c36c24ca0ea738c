namespace Wizard
{
	/// <summary>
	/// A tag given to cards when a card is healed; read like a play attach tag.
	/// </summary>
	public class AIHealAttachTag : AIPlayAttachTag
	{
		public AIHealAttachTag(string text) : base(text) { }
	}
}
