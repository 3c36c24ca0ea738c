using System.Collections;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// Root of the framework's managers. It keeps its GameObject, and so the managers on it,
    /// across scene changes, and registers itself in Toolbox only once the managers the boot
    /// needs have registered, so callers that wait for it can use them.
    /// </summary>
    public class BootSystem : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(this.gameObject);
        }

        IEnumerator Start()
        {
            while (Toolbox.SceneManager == null ||
                   Toolbox.SavedataManager == null ||
                   Toolbox.AssetManager == null ||
                   Toolbox.ResourcesManager == null ||
                   Toolbox.DeviceManager == null ||
                   Toolbox.QualityManager == null)
            {
                yield return 0;
            }

            Toolbox.BootSystem = this;
        }

        private void OnDestroy()
        {
            if (Toolbox.BootSystem == this)
            {
                Toolbox.BootSystem = null;
            }
        }
    }
}
