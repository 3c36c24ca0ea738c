// Stand-in for the CodeStage Anti-Cheat Toolkit's speed hack detector: runs as a component, and this machine's clock is never sped up, so it never reports.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public class SpeedHackDetector : MonoBehaviour
    {
        private Action _detectionCallback;

        public static SpeedHackDetector Instance { get; private set; }

        /// <summary>Starts the detector, made on its own game object at the first call, with the call made when it detects.</summary>
        public static void StartDetection(Action callback)
        {
            if (Instance == null)
            {
                Instance = new GameObject("Anti-Cheat Toolkit Detectors").AddComponent<SpeedHackDetector>();
            }
            Instance._detectionCallback = callback;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
