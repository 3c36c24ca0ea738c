namespace Wizard.Scripts.Network.Refactoring.Api.TaskApi.GatheringConvention.References.Wathing
{
    /// <summary>Why the server refused to let a room be watched; INVALID_VALUE (none) lets it be.</summary>
    public enum ResultReason
    {
        INVALID_VALUE = 0,
    }
}
