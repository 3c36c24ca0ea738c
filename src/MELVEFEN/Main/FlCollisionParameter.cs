/*
 * Holds serialized collider settings and turns them into a Unity collider on a given GameObject.
 * CreateHierarchy takes the shared base size from root.Parameter, multiplies it by Scale, and adds
 * one collider that matches CollisionType. A type other than the four handled adds nothing.
 * Through is stored and exposed here but is not read by this class.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace MELVEFEN.Main
{
    // 当たり判定パラメータ
    [Serializable]
    public class FlCollisionParameter
    {
        public FlCollisionTypes _collisionType;  // 当たり判定タイプ
        public Vector3          _offset;         // オフセット
        public float            _scale;          // スケール
        public bool             _through;        // すり抜け

        // プロパティ・コリジョンタイプ
        public FlCollisionTypes CollisionType
        {
            get { return _collisionType; }
            set { _collisionType = value; }
        }

        // プロパティ・スケール値
        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        // プロパティ・オフセット
        public Vector3 Offset
        {
            get { return _offset; }
            set { _offset = value; }
        }

        // プロパティ・すり抜け
        public bool Through
        {
            get { return _through; }
            set { _through = value; }
        }

        // ヒエラルキー生成
        public void CreateHierarchy(FlRoot root, GameObject parentGameObject)
        {
            // Each call adds a new component, so calling it twice on one object leaves two
            // colliders.
            if (CollisionType == FlCollisionTypes.Square)
            {
                var boxCollider = parentGameObject.AddComponent<BoxCollider>();
                // Side length is BaseNullSize * Scale, so a base of 100 and a scale of 0.5 give a
                // 50 by 50 box. The z size of 0.01 makes the box a thin plate.
                boxCollider.size   = new Vector3(root.Parameter.BaseNullSize * Scale, root.Parameter.BaseNullSize * Scale, 0.01f);
                boxCollider.center = Offset;
            }
            else
            if (CollisionType == FlCollisionTypes.Circle)
            {
                var sphereCollider = parentGameObject.AddComponent<SphereCollider>();
                // Radius is half the square's side so the circle fits the same square. A base of
                // 100 and a scale of 0.5 give a radius of 25.
                sphereCollider.radius = root.Parameter.BaseNullSize * Scale * 0.5f;
                sphereCollider.center = Offset;
            }
            else
            if (CollisionType == FlCollisionTypes.Square2D)
            {
                var boxCollider = parentGameObject.AddComponent<BoxCollider2D>();
                boxCollider.size    = new Vector2(root.Parameter.BaseNullSize, root.Parameter.BaseNullSize) * Scale;
                // 2D colliders use only the x and y of Offset, and z is dropped.
                boxCollider.offset  = new Vector2(Offset.x, Offset.y);
            }
            else
            if (CollisionType == FlCollisionTypes.Circle2D)
            {
                var circleCollider = parentGameObject.AddComponent<CircleCollider2D>();
                // This uses the same half-side radius as the 3D sphere branch.
                circleCollider.radius = root.Parameter.BaseNullSize * Scale * 0.5f;
                circleCollider.offset = new Vector2(Offset.x, Offset.y);
            }
        }
    }
}
