/*
 * Base of drawn and touchable nodes. The constructor fills the collider, the pass-through flag and
 * the sort layer and order once, and later code reads them through the properties. FlRoot
 * registers the collider found here in its collider table right after construction, so a collider
 * must be in place when this constructor ends. CreateTempObject builds the same state without a
 * root, for colliders outside any layout.
 */
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// A drawn or touchable node: its collider (made from the object's collision parameter when it
    /// has one), whether touches pass through it, and the sorting used to find the frontmost hit.
    /// </summary>
    public class FlObjectBase : FlBase
    {
        protected Collider _collider;          // 当たり判定
        protected bool     _colliderThrough;   // すり抜け
        protected string   _sortLayerName;     // ソートレイヤー名
        protected int      _sortOrder;         // ソートオーダー
        protected Renderer _renderer;          // 描画

        public FlObjectBase(FlRoot root, GameObject gameObject, FlBase parent, FlObjectParameter parameter) : base(root, gameObject, parent)
        {
            // With no GameObject every field keeps its default: no collider, no renderer, a null
            // layer name and order 0.
            if (gameObject == null)
            {
                return;
            }

            // 当たり判定の生成
            if (parameter != null && parameter.CollisionParameter != null && root != null && gameObject.GetComponent<Collider>() == null)
            {
                parameter.CollisionParameter.CreateHierarchy(root, gameObject);
            }
            // Read after the build step, so it covers both a built collider and one that was
            // already present; it is null if there is neither.
            _collider = gameObject.GetComponent<Collider>();
            // Pass-through comes only from a collision parameter; without one it stays false.
            if (parameter != null && parameter.CollisionParameter != null)
            {
                _colliderThrough = parameter.CollisionParameter.Through;
            }

            // ソート情報はレンダラー、無ければルートから
            _renderer = gameObject.GetComponent<Renderer>();
            if (_renderer != null)
            {
                _sortLayerName = _renderer.sortingLayerName;
                _sortOrder = _renderer.sortingOrder;
            }
            else if (root != null)
            {
                // With neither a renderer nor a root, the layer stays null and the order 0, as for
                // the temp object until it sets them itself.
                _sortLayerName = root.SortLayerName;
                _sortOrder = root.SortOrder;
            }
        }

        public Collider Collider
        {
            get { return _collider; }
        }

        public bool ColliderThrough
        {
            get { return _colliderThrough; }
        }

        public string SortLayerName
        {
            get { return _sortLayerName; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
        }

        public override void UpdateVisible()
        {
            // Nodes without a renderer draw nothing, so visibility has no effect on them here.
            if (_renderer != null)
            {
                _renderer.enabled = VisibleInHierarchy;
            }
        }

        // ルートを持たないコライダーを判定に加えるための仮オブジェクト
        public static FlObjectBase CreateTempObject(GameObject gameObject, Collider collider, string sortLayer, int sortOrder)
        {
            // A null root and null parameter skip collider building and root sorting, so these
            // fields are set by hand afterwards.
            var tempObject = new FlObject(null, gameObject, null, null);
            tempObject._collider = collider;
            tempObject._sortLayerName = sortLayer;
            tempObject._sortOrder = sortOrder;
            return tempObject;
        }
    }
}
