/// <summary>Names the registered actions go by in a PlayActions message.</summary>
public static class RegisterTool
{
    /// <summary>An action's kind (its "order"); the name itself goes over the wire.</summary>
    public enum OrderListParameter
    {
        playCard,
        attack,
        evolution,
        playEnhance,
        reverseDeckOut,
        playerParameter,
        attach,
        changeUnionBurstCount,
        spellboost,
    }
}
