/// <summary>
/// Level row holding the needed and accumulated experience for that level.
/// </summary>
public class ClassCharaExp : HeaderData
{
	public int level;
	public int necessary_exp;
	public int accumulate_exp;
}
