// Stand-in for iTween's parameter name constants (iT): the argument names of the tweens, by tween.
public static class iT
{
	public static class MoveTo
	{
		public const string islocal = "islocal";
		public const string x = "x";
		public const string time = "time";
	}
}
