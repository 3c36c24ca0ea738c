/*
 * Turns the children of its GameObject into nodes once, on Awake or on an earlier Create call. It
 * keeps tables from GameObject to node and from collider to node for lookups. Create initializes
 * the parameter before building, builds parents before children, starts motions only after all
 * nodes exist, applies visibility and then registers with the root manager. Release, also run on
 * destroy, removes the registration, destroys the meshes made for planes and clears every table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main
{
    /// <summary>
    /// Root of one exported layout. On creation every GameObject under it becomes a node: a motion
    /// ("MOT_"), a text ("TXT_"), a plane (object parameter or renderer) or a plain object. The root
    /// manager advances its motions each frame.
    /// </summary>
    public class FlRoot : FlMonoBehaviour
    {
        public FlRootParameter _parameter;                // パラメータ
        /// <summary>
        /// Used by new plane renderers and by nodes that have no renderer.
        /// </summary>
        public string          _sortLayerName = "Default";
        public int             _sortOrder;

        private bool                         _created;
        private List<FlObjectBase>           _objectList = new List<FlObjectBase>();
        private List<FlMotion>               _motionList = new List<FlMotion>();
        /// <summary>
        /// The key is a Collider and the value its FlObjectBase; only the first node with a given
        /// collider is stored.
        /// </summary>
        private Hashtable                    _colliderTable = new Hashtable();
        private Dictionary<GameObject, FlBase> _baseTable = new Dictionary<GameObject, FlBase>();
        /// <summary>
        /// Meshes made when planes call CreateMesh; they are destroyed in Release.
        /// </summary>
        private List<Mesh>                   _meshList = new List<Mesh>();

        public FlRootParameter Parameter
        {
            get { return _parameter; }
        }

        public List<FlObjectBase> ObjectList
        {
            get { return _objectList; }
        }

        public List<FlMotion> MotionList
        {
            get { return _motionList; }
        }

        // コライダー → オブジェクト
        public Hashtable ColliderTable
        {
            get { return _colliderTable; }
        }

        public List<Mesh> MeshList
        {
            get { return _meshList; }
        }

        public string SortLayerName
        {
            get { return _sortLayerName; }
        }

        public int SortOrder
        {
            get { return _sortOrder; }
        }

        // 画面に合わせたルートの拡大率
        public float CurrentScreenScale
        {
            // Absolute value, so a mirrored root still gives a positive scale; e.g. a lossy y
            // scale of -0.5 gives 0.5.
            get { return Mathf.Abs(transform.lossyScale.y); }
        }

        void Awake()
        {
            Create();
        }

        void OnDestroy()
        {
            Release();
        }

        // 生成(一度だけ)
        public void Create()
        {
            // A second call does nothing, so calling Create before Awake does not build twice.
            if (_created)
            {
                return;
            }
            _created = true;
            // The root has no parent, so its own visibility is also its hierarchy visibility.
            _visible = true;
            _visibleInHierarchy = true;

            if (_parameter != null)
            {
                // Must come before the hierarchy, because CreateBase looks up object parameters in
                // the table that Initialize builds.
                _parameter.Initialize();
            }
            // The root GameObject itself gets no node; its direct children start with a null
            // parent.
            CreateHierarchy(transform, null);

            // Motions start once every node exists, so their first keys find their targets.
            foreach (var motion in _motionList)
            {
                motion.Start();
            }
            UpdateVisible();

            // Registered last, so the manager only sees a root whose nodes and motions are ready.
            FlMonoSingleton<FlRootManager>.Instance.AddRoot(this);
        }

        private void CreateHierarchy(Transform parentTransform, FlBase parent)
        {
            // Depth first: each child's node is made before its own children, so they receive it
            // as their parent.
            for (var i = 0; i < parentTransform.childCount; i++)
            {
                var child = parentTransform.GetChild(i);
                var node = CreateBase(child.gameObject, parent);
                CreateHierarchy(child, node);
            }
        }

        private FlBase CreateBase(GameObject target, FlBase parent)
        {
            // The type is chosen in this order: an object parameter with the same name, then a
            // "MOT_" or "TXT_" prefix, then a renderer, and otherwise a plain object. E.g.
            // "TXT_score" with a renderer but no parameter becomes text, and "MOT_a" with a Plane
            // parameter becomes a plane.
            var objectParameter = _parameter != null ? _parameter.GetObjectParameter(target.name) : null;
            FlObjectTypes objectType;
            if (objectParameter != null)
            {
                objectType = objectParameter.ObjectType;
            }
            else if (target.name.StartsWith("MOT_"))
            {
                objectType = FlObjectTypes.Motion;
            }
            else if (target.name.StartsWith("TXT_"))
            {
                objectType = FlObjectTypes.Text;
            }
            else if (target.GetComponent<Renderer>() != null)
            {
                objectType = FlObjectTypes.Plane;
            }
            else
            {
                objectType = FlObjectTypes.Object;
            }

            FlBase node;
            switch (objectType)
            {
                case FlObjectTypes.Motion:
                    var motion = new FlMotion(this, target, parent);
                    _motionList.Add(motion);
                    node = motion;
                    break;
                case FlObjectTypes.Plane:
                // Mask and Opaque types are built as planes too; the parameter's shader type picks
                // their material.
                case FlObjectTypes.Mask:
                case FlObjectTypes.Opaque:
                    node = new FlPlane(this, target, parent, objectParameter);
                    break;
                case FlObjectTypes.Text:
                    node = new FlText(this, target, parent, objectParameter);
                    break;
                default:
                    node = new FlObject(this, target, parent, objectParameter);
                    break;
            }

            // Only FlObjectBase nodes go into the object list and collider table, so visibility
            // updates and collider lookups cover just those.
            var objectBase = node as FlObjectBase;
            if (objectBase != null)
            {
                _objectList.Add(objectBase);
                if (objectBase.Collider != null && !_colliderTable.ContainsKey(objectBase.Collider))
                {
                    _colliderTable.Add(objectBase.Collider, objectBase);
                }
            }
            // The indexer is used rather than Add, so a repeated key replaces the earlier node
            // instead of throwing.
            _baseTable[target] = node;
            return node;
        }

        // ゲームオブジェクトのノード取得
        public T GetFlBase<T>(GameObject target) where T : FlBase
        {
            FlBase node;
            if (target == null || !_baseTable.TryGetValue(target, out node))
            {
                return null;
            }
            // A node of another type gives null, as does an unknown GameObject.
            return node as T;
        }

        public override void SetVisible(bool visible)
        {
            base.SetVisible(visible);
            // With no parent to combine with, hierarchy visibility is set straight to the root's
            // own before every node applies it.
            _visibleInHierarchy = visible;
            UpdateVisible();
        }

        // 表示状態を描画に反映
        public void UpdateVisible()
        {
            foreach (var objectBase in _objectList)
            {
                objectBase.UpdateVisible();
            }
        }

        // モーション更新
        public void UpdateMotion(float deltaTime)
        {
            // Motions run in creation order, which is depth-first hierarchy order.
            for (var i = 0; i < _motionList.Count; i++)
            {
                _motionList[i].UpdateMotion(deltaTime);
            }
        }

        // 解放
        public void Release()
        {
            // Does nothing before Create. Clearing _created lets a later Create build again.
            if (!_created)
            {
                return;
            }
            _created = false;
            // RemoveRoot is skipped when there is no manager instance.
            if (FlMonoSingleton<FlRootManager>.Instance != null)
            {
                FlMonoSingleton<FlRootManager>.Instance.RemoveRoot(this);
            }
            foreach (var mesh in _meshList)
            {
                if (mesh != null)
                {
                    // Destroyed only here, because the planes' MeshFilters share these meshes.
                    Destroy(mesh);
                }
            }
            _meshList.Clear();
            _objectList.Clear();
            _motionList.Clear();
            _colliderTable.Clear();
            _baseTable.Clear();
        }
    }
}
