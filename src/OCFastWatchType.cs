/// <summary>The watch types of a fast competition as the battle's class panels name them.</summary>
public static class OCFastWatchType
{
    /// <summary>Not a watch of a fast competition.</summary>
    public const OCFastCompetitionManager.RoomWatchType NONE = OCFastCompetitionManager.RoomWatchType.NONE;
    /// <summary>The usual watch: neither hand is shown.</summary>
    public const OCFastCompetitionManager.RoomWatchType NORMAL = OCFastCompetitionManager.RoomWatchType.BOTH_NOT;
}
