/*
 * Keeps the current and previous SceneType. Each requested switch is published through one shared
 * SceneChangeParameter, and then the scene named _Blank is loaded. The target scene travels only
 * in that object. Start clears KeepAssets and registers the instance as Toolbox.SceneManager.
 */
using System;
using UnityEngine;

namespace Cute
{
    /// <summary>
    /// シーンマネージャー
    /// </summary>
    public class SceneManager : MonoBehaviour, IManager
    {
        public SceneChangeParameter SceneChangeParameter = new SceneChangeParameter();

        private SceneType beforeSceneType;
        private SceneType activeSceneType;
        private int activeSceneId = 0;

        public int activeQuestId = 0;

        public SceneType ActiveSceneType
        {
            get { return activeSceneType; }
        }

        public SceneType BeforeSceneType
        {
            get { return beforeSceneType; }
        }

        public int ActiveSceneId
        {
            get { return activeSceneId; }
        }

        void Start()
        {
            SceneChangeParameter.KeepAssets = false;
            Toolbox.SceneManager = this;
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// シーン変更
        /// </summary>
        public void ChangeScene(string next_scene)
        {
            // Enum.Parse is case-sensitive here. It throws ArgumentException for a name that is
            // not a SceneType member, before any state changes.
            var type = (SceneType)Enum.Parse(typeof(SceneType), next_scene);

            ChangeScene(type, "");
        }

        public void ChangeScene(string next_scene, string active_state)
        {
            var type = (SceneType)Enum.Parse(typeof(SceneType), next_scene);

            ChangeScene(type, active_state);
        }

        /// <summary>
        /// シーン変更
        /// </summary>
        public void ChangeScene(SceneType type, string active_state = "")
        {
            // The same parameter object is overwritten on every call. KeepAssets is not touched
            // here, so it keeps whatever value was last set on it.
            SceneChangeParameter.BeforeScene = activeSceneType;
            SceneChangeParameter.NextScene = type;
            SceneChangeParameter.NextState = active_state;

            beforeSceneType = activeSceneType;
            activeSceneType = type;

            UnityEngine.SceneManagement.SceneManager.LoadScene("_Blank");
        }
    }
} // namespace Cute
