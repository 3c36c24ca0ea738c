namespace Wizard
{
	/// <summary>
	/// A pair of values that can be changed after it is made; pairs of equal values are equal (as
	/// a dictionary's key).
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

		public override bool Equals(object obj)
		{
			Tuple<T1, T2> other = obj as Tuple<T1, T2>;
			return other != null && Equals(first, other.first) && Equals(second, other.second);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(first, second);
		}
	}
}
