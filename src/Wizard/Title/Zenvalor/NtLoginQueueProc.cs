using UnityEngine;

namespace Wizard.Title.Zenvalor
{
    /// <summary>
    /// Title step that waits in the login queue until the server lets the player in; leaving the
    /// queue cancels the setup.
    /// </summary>
    public class NtLoginQueueProc : ITitleProc
    {
        private readonly MonoBehaviour m_coroutineObj;
        private readonly global::Zenvalor.LoginQueueManager m_queue = new global::Zenvalor.LoginQueueManager();

        public bool IsFinished { get { return m_queue.IsFinished; } }
        public bool IsCanceled { get { return m_queue.IsCanceled; } }

        public NtLoginQueueProc(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }

        public void Start()
        {
            m_queue.Init();
            m_coroutineObj.StartCoroutine(m_queue.CheckLoginQueueProc());
        }
    }
}
