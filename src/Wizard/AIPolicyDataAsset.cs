namespace Wizard
{
	/// <summary>
	/// One row of an AI style file: a policy's type, its condition and its argument.
	/// </summary>
	public class AIPolicyDataAsset
	{
		private const int TYPE_INDEX = 0;
		private const int CONDITION_INDEX = 1;
		private const int ARGUMENT_INDEX = 2;

		public string PolicyName { get; private set; }
		public string Condition { get; private set; }
		public string Argument { get; private set; }

		public AIPolicyDataAsset(string[] columns)
		{
			PolicyName = columns.Length > TYPE_INDEX ? columns[TYPE_INDEX].Trim() : string.Empty;
			Condition = columns.Length > CONDITION_INDEX ? columns[CONDITION_INDEX] : string.Empty;
			Argument = columns.Length > ARGUMENT_INDEX ? columns[ARGUMENT_INDEX] : string.Empty;
		}

		/// <summary>
		/// The policy the row describes; null when its type is unknown.
		/// </summary>
		public AIPolicyData CreatePolicy()
		{
			AIPolicyType type;
			if (!AIScriptParser.TryParseEnum(PolicyName, out type) || type == AIPolicyType.None)
			{
				return null;
			}
			return new AIPolicyData(type, Condition, Argument);
		}
	}
}
