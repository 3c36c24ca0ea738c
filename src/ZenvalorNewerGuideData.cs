/*
 * Parses ten columns in field order into a record derived from ZenvalorCommonData. Every column
 * but the last, title, goes through int.Parse. A non-integer value in any of the first nine
 * columns throws, and so does an array shorter than ten.
 */
using Wizard;

public class ZenvalorNewerGuideData : ZenvalorCommonData
{
    public ZenvalorNewerGuideData(string[] columns)
    {
        int index = 0;
        this.id = int.Parse(columns[index++]);
        this.mission_id = int.Parse(columns[index++]);
        this.mission_type = int.Parse(columns[index++]);
        this.reward_type = int.Parse(columns[index++]);
        this.reward_id = int.Parse(columns[index++]);
        this.reward_number = int.Parse(columns[index++]);
        this.level_type = int.Parse(columns[index++]);
        this.level = int.Parse(columns[index++]);
        this.chara_id = int.Parse(columns[index++]);
        this.title = columns[index++];
    }

    public int id;

    public int mission_id;

    public int mission_type;

    public int reward_type;

    public int reward_id;

    public int reward_number;

    public int level_type;

    public int level;

    public int chara_id;

    public string title;
}
