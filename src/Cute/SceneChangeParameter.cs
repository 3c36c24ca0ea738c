/*
 * Holds what SceneManager.ChangeScene records for a switch: previous and next scene, target state,
 * and an asset-keeping flag.
 */
using UnityEngine;

namespace Cute
{
    public class SceneChangeParameter
    {
        public SceneType BeforeScene { get; set; }
        public SceneType NextScene { get; set; }
        public string NextState { get; set; }

        /// <summary>
        /// リソース削除しない
        /// </summary>
        public bool KeepAssets { get; set; }
    }
} // namespace Cute
