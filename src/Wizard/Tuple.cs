namespace Wizard
{
	/// <summary>
	/// A pair of values that can be changed after it is made.
	/// </summary>
	public class Tuple<T1, T2>
	{
		public T1 first;
		public T2 second;

		public Tuple(T1 first, T2 second)
		{
			this.first = first;
			this.second = second;
		}
	}
}
