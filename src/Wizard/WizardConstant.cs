using Cute;

namespace Wizard
{
	/// <summary>
	/// Constants of the game shared by its screens.
	/// </summary>
	public static class WizardConstant
	{
		/// <summary>Result codes of the game's API answers.</summary>
		public enum ResultCode
		{
			RESULT_SUCCESS = CuteNetworkDefine.ApiResultCode.OK,
		}
	}
}
