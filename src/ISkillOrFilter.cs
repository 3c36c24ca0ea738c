/// <summary>
/// Gives a fixed number, used where a condition is a plain value.
/// </summary>
public interface ISkillOrFilter
{
	int Filtering();
}
