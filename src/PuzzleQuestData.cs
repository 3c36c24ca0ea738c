using Wizard;

/// <summary>
/// One puzzle quest of the master "battle/puzzle_data". Columns: id, the voice played on clearing
/// it, and the degree and emblem each side shows (player's then enemy's).
/// </summary>
public class PuzzleQuestData : Master.ReadFromCsv
{
    public int Id { get; private set; }
    public string ClearVoiceId { get; private set; }
    public int PlayerDegreeId { get; private set; }
    public int EnemyDegreeId { get; private set; }
    public int PlayerEmblemId { get; private set; }
    public int EnemyEmblemId { get; private set; }

    public void ReadCsvColumns(string[] columns)
    {
        var csv = new CsvColumns(columns, "puzzle_data");
        Id = int.Parse(csv.NextValue);
        ClearVoiceId = csv.NextValue;
        PlayerDegreeId = int.Parse(csv.NextValue);
        EnemyDegreeId = int.Parse(csv.NextValue);
        PlayerEmblemId = int.Parse(csv.NextValue);
        EnemyEmblemId = int.Parse(csv.NextValue);
    }
}
