/*
 * Holds one simple effect row: an integer id and then a name, both set only during construction.
 */
namespace Wizard
{
	public class ZenvalorSimpleEffect : ZenvalorCommonData
	{
		public int id { get; private set; }
		public string name { get; private set; }

		public ZenvalorSimpleEffect(string[] columns)
		{
			int index = 0;
			id = int.Parse(columns[index++]);
			name = columns[index++];
		}
	}
}
