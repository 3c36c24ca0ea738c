/*
 * Registers this manager with Toolbox when Unity wakes the component, so Toolbox lookups find it.
 */
namespace Cute
{
    public partial class NetworkManager
    {
        private void Awake()
        {
            Toolbox.NetworkManager = this;
        }
    }
}
