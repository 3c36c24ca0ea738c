using UnityEngine;

namespace Cute
{
    /// <summary>
    /// クオリティマネージャー
    /// Frame rate and battle quality, and the device levels they are first set from.
    /// </summary>
    public class QualityManager : MonoBehaviour, IManager
    {
        public enum GPUQualityLevel
        {
            Low,
            Middle,
            High,
            Highest,
        }

        public enum MemoryQualityLevel
        {
            Low,
            High,
        }

        public const string FRAMERATE_KEY = "FRAMERATE";
        public const string BATTLE_QUALITY_KEY = "BATTLE_QUALITY";

        /// <summary>The screen size when the app started.</summary>
        public Vector2 deviceResolution { get; private set; }

        void Start()
        {
            deviceResolution = new Vector2(Screen.width, Screen.height);
            Toolbox.QualityManager = this;
        }

        void OnDestroy()
        {
        }

        /// <summary>By the graphics memory: under 512 MB, 1 GB, 2 GB, or more.</summary>
        public static GPUQualityLevel GetGPUQualityLevel()
        {
            int size = SystemInfo.graphicsMemorySize;
            if (size < 512)
            {
                return GPUQualityLevel.Low;
            }
            if (size < 1024)
            {
                return GPUQualityLevel.Middle;
            }
            if (size < 2048)
            {
                return GPUQualityLevel.High;
            }
            return GPUQualityLevel.Highest;
        }

        /// <summary>High from 4 GB of system memory.</summary>
        public static MemoryQualityLevel GetMemoryQualityLevel()
        {
            return SystemInfo.systemMemorySize >= 4096 ? MemoryQualityLevel.High : MemoryQualityLevel.Low;
        }

        public static int GetFrameRate()
        {
            return Application.targetFrameRate;
        }

        public void SetFrameRate(int fps)
        {
            Application.targetFrameRate = fps;
        }

        /// <summary>
        /// The first automatic setting: a device below the high levels runs at 30 fps with the
        /// low battle quality, others at 60 fps with the normal one.
        /// </summary>
        public void SetFirstSetting()
        {
            bool isLow = GetGPUQualityLevel() < GPUQualityLevel.High || GetMemoryQualityLevel() == MemoryQualityLevel.Low;
            PlayerPrefs.SetInt(FRAMERATE_KEY, isLow ? 1 : 0);
            PlayerPrefs.SetInt(BATTLE_QUALITY_KEY, isLow ? 1 : 0);
            PlayerPrefs.Save();
            SetFrameRate(isLow ? 30 : 60);
        }

        public bool IsLowBattleQuality()
        {
            return PlayerPrefs.GetInt(BATTLE_QUALITY_KEY, 0) == 1;
        }
    }
}
