namespace Wizard
{
    /// <summary>
    /// Default is zero, so an unassigned selection type means ordinary targeting.
    /// </summary>
    public enum TargetSelectType
    {
        Default,    //通常
        BurialRite, //秘儀
        Choice      //選択
    }
}
