/*
 * Categories for log output; Undefined is 0, Tool is 5.
 */
namespace Wizard
{
	public enum LogCategory
	{
		Undefined = 0,
		AI = 1,
		Battle = 2,
		UI = 3,
		Network = 4,

		Tool = 5,

	}
}
