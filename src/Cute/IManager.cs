namespace Cute
{
    /// <summary>
    /// Marks the framework's managers: components that register themselves in Toolbox.
    /// </summary>
    public interface IManager
    {
    }
}
