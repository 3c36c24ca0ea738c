using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// Keeps the live roots, finds the node of a GameObject and advances every root's motions by
    /// the frame's delta time.
    /// </summary>
    public class FlRootManager : FlMonoSingleton<FlRootManager>
    {
        public float _currentDeltaTime;     // 今回のフレームの経過時間

        private List<FlRoot> _rootList = new List<FlRoot>();

        public List<FlRoot> RootList
        {
            get { return _rootList; }
        }

        public void AddRoot(FlRoot root)
        {
            if (root != null && !_rootList.Contains(root))
            {
                _rootList.Add(root);
            }
        }

        public void RemoveRoot(FlRoot root)
        {
            _rootList.Remove(root);
        }

        // ゲームオブジェクトのノード取得(ルートがまだ作られていなければ作る)
        public T GetFlBaseFromGameObject<T>(GameObject target) where T : FlBase
        {
            if (target == null)
            {
                return null;
            }
            var root = target.GetComponentInParent<FlRoot>();
            if (root == null)
            {
                return null;
            }
            root.Create();
            return root.GetFlBase<T>(target);
        }

        void Update()
        {
            _currentDeltaTime = Time.deltaTime;
            // Destroyed roots are dropped; a copy is walked since a motion may destroy a root.
            _rootList.RemoveAll(root => root == null);
            foreach (var root in _rootList.ToArray())
            {
                if (root != null)
                {
                    root.UpdateMotion(_currentDeltaTime);
                }
            }
        }
    }
}
