/*
 * Forms a node tree over GameObjects in which each node knows its root and parent, and visibility
 * is combined up the chain. SetVisible stores the node's own flag and asks the root to refresh;
 * subclasses apply the result by overriding UpdateVisible.
 */
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// One node of an FlRoot's hierarchy: a GameObject under the root with its parent node. A node
    /// is shown only while it, its parents and its root are visible.
    /// </summary>
    public class FlBase
    {
        protected FlRoot     _root;          // ルート
        protected GameObject _gameObject;    // ゲームオブジェクト
        protected FlBase     _parent;        // 親ノード
        protected bool       _visible = true;

        public FlBase(FlRoot root, GameObject gameObject, FlBase parent)
        {
            _root = root;
            _gameObject = gameObject;
            _parent = parent;
        }

        // プロパティ・ルート
        public FlRoot Root
        {
            get { return _root; }
        }

        // プロパティ・ゲームオブジェクト
        public GameObject GameObject
        {
            get { return _gameObject; }
        }

        // プロパティ・親ノード
        public FlBase Parent
        {
            get { return _parent; }
        }

        // プロパティ・ID(ゲームオブジェクト名)
        public string ID
        {
            get { return _gameObject != null ? _gameObject.name : null; }
        }

        // プロパティ・レイヤーのビットマスク
        public int LayerIndex
        {
            // A mask, not an index: layer 8 gives 256, and a node with no GameObject gives 0.
            get { return _gameObject != null ? 1 << _gameObject.layer : 0; }
        }

        public bool Visible
        {
            get { return _visible; }
        }

        public bool VisibleInHierarchy
        {
            // Recurses up through the parents. Only the topmost node asks the root, and a node
            // with no root treats the root as visible.
            get
            {
                if (!_visible)
                {
                    return false;
                }
                if (_parent != null)
                {
                    return _parent.VisibleInHierarchy;
                }
                return _root == null || _root.VisibleInHierarchy;
            }
        }

        // 表示切り替え
        public virtual void SetVisible(bool visible)
        {
            _visible = visible;
            // Nothing is redrawn here; the root's UpdateVisible is what applies the new flag.
            if (_root != null)
            {
                _root.UpdateVisible();
            }
        }

        // 表示状態を描画に反映
        public virtual void UpdateVisible()
        {
        }

        // 親をたどって指定の型のノードを返す
        public T GetParent<T>() where T : FlBase
        {
            // Starts at the parent, never at this node, and returns the nearest match, or null
            // when there is none.
            for (var node = _parent; node != null; node = node._parent)
            {
                if (node is T)
                {
                    return (T)node;
                }
            }
            return null;
        }
    }
}
