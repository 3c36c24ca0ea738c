/*
 * Bundles the options for one asset request: a callback that receives the resulting AssetHandle,
 * an optional LeanSemaphore, an AssetErrorState and a flag asking for synchronous loading.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;

namespace Cute
{
    public class AssetRequestContext
    {
        public Action<AssetHandle> callback { get; set; }
        public AssetErrorState errorState { get; set; }
        public LeanSemaphore semaphore { get; set; }
        public bool preferSynchronousLoad { get; set; }

        /// <summary>
        /// Every argument is optional; omitted ones leave the callback, semaphore and error state
        /// null and the synchronous flag false.
        /// </summary>
        public AssetRequestContext(
            Action<AssetHandle> callback = null,
            LeanSemaphore semaphore = null,
            AssetErrorState errorState = null,
            bool preferSynchronousLoad = false
        )
        {
            this.callback = callback;
            this.semaphore = semaphore;
            this.errorState = errorState;
            this.preferSynchronousLoad = preferSynchronousLoad;
        }
    }
}
