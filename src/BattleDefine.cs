/// <summary>Values the battle names: the ids of its fields.</summary>
public static class BattleDefine
{
    /// <summary>
    /// The field a battle is fought on, as its id (a field's night version is its id plus ten).
    /// </summary>
    public enum FIELD_ID
    {
        FOREST = 1,
        WHOLE_EARTH = 8,
        FOREST_NIGHT = 11,
        HILL = 21,
        HILL_RIOT = 23,
    }
}
