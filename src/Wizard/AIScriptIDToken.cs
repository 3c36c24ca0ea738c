namespace Wizard
{
	/// <summary>
	/// A card or skill id in an AI script, written with a leading '#'.
	/// </summary>
	public class AIScriptIDToken : AIScriptTokenBase
	{
		public int ID { get; private set; }

		public AIScriptIDToken(int id)
			: base(AIScriptTokenType.ID, id)
		{
			ID = id;
		}

		public override AIScriptTokenBase Clone()
		{
			return new AIScriptIDToken(ID);
		}
	}
}
