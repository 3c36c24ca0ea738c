using System;
using UnityEngine.Networking;

namespace Cute
{
    public partial class NetworkTask
    {
        /// <summary>
        /// When set, the answer is not parsed: the finished web request goes to this callback,
        /// which reads it and calls CallbackOnSuccess or CallbackOnFailure itself.
        /// </summary>
        public Action<UnityWebRequest> CallbackOnUnityWebRequestDone { get; set; }
    }
}
