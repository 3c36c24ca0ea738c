namespace Wizard
{
	/// <summary>
	/// Filters for the guards an effect of the owner can take the guard from.
	/// </summary>
	public class AIRemoveAllGuard : AIFiltersArgument
	{
		public AIRemoveAllGuard(string text) : base(text) { }
	}
}
