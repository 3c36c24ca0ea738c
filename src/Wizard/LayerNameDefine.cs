/*
 * String constants naming layers, so code refers to each layer name from one place.
 */
namespace Wizard
{
	public static class LayerNameDefine
	{
		public const string FRONT_UI = "FrontUI";
		public const string SYSTEM_UI = "SystemUI";
		public const string LOADING = "Loading";
		public const string DETAIL = "Detail";
		public const string MYPAGE = "MyPage";
	}
}
