/// <summary>
/// Wraps an integer fixed at construction; Filtering returns it unchanged.
/// </summary>
public class SkillOrFilter:ISkillOrFilter
{
    int _or;


    public SkillOrFilter(int or)
    {
        _or=or;
    }

    public int Filtering()
    {
        return _or;
    }
}
