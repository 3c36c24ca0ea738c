namespace Wizard
{
	/// <summary>
	/// The tribes the AI counts the owner as, one keyword an argument.
	/// </summary>
	public class AISetTribe : AIScriptArgumentExpressions
	{
		public AISetTribe(string text) : base(text) { }

		public bool CheckTribe(string tribe)
		{
			if (string.IsNullOrEmpty(tribe))
			{
				return false;
			}
			for (int i = 0; i < _exprList.Count; i++)
			{
				AIScriptTokenArgType argType;
				if (GetSingleArgType(_exprList[i], out argType) && string.Equals(argType.ToString(), tribe, System.StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
