// Stand-in for the publisher SDK's native interface: the result codes its code scanner reports.
public static class NetNativeIF
{
	public enum CODE_SCANNING_RESULT
	{
		SUCCESS = 0,
		SUCCESS_WITHOUT_UI = 1,
		CANCEL = 2,
		FAILED = 3,
	}
}
