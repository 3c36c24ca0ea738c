/*
 * Helpers for UI objects. They convert between screen coordinates and a fixed view that divides
 * both axes by the screen height. Name-path lookups return either an FlBase through the root or a
 * Unity component, and the rest handles parenting and 2D placement.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// Lookups by name under a GameObject, parenting and placing objects, and the fixed view: screen
    /// positions divided by the screen height, so distances do not depend on the resolution.
    /// </summary>
    public static class FlUtility
    {
        // スクリーン座標 → 固定ビュー座標
        public static Vector3 GetFixViewFromScreen(Vector3 screenPosition)
        {
            // Height is floored at 1 to avoid division by zero. Example on 1920×1080: (960, 540)
            // becomes (0.889, 0.5), so x runs up to the aspect ratio, not to 1.
            var height = Mathf.Max(1, Screen.height);
            return new Vector3(screenPosition.x / height, screenPosition.y / height, screenPosition.z);
        }

        // 固定ビュー座標 → スクリーン座標
        public static Vector3 GetScreenFromFixView(Vector3 fixViewPosition)
        {
            // Inverse of GetFixViewFromScreen; z passes through unchanged both ways.
            var height = Mathf.Max(1, Screen.height);
            return new Vector3(fixViewPosition.x * height, fixViewPosition.y * height, fixViewPosition.z);
        }

        // 指定パスのノードを取得
        public static T FindUI<T>(FlRoot root, GameObject rootObject, string path, bool showLog = true) where T : FlBase
        {
            if (root == null || rootObject == null || path == null)
            {
                return null;
            }
            root.Create();
            var target = FindTransform(rootObject.transform, path);
            if (target == null)
            {
                // Callers probing for optional nodes pass false, as FlImageNumber does when it
                // looks for the digit after the last one.
                if (showLog)
                {
                    FlLog.Log("Cannot find " + path, FlLog.ColorTypes.Yellow, "FlUtility", rootObject);
                }
                return null;
            }
            return root.GetFlBase<T>(target.gameObject);
        }

        // 指定パスのコンポーネントを取得
        public static T Find<T>(GameObject rootObject, string path) where T : Component
        {
            if (rootObject == null || path == null)
            {
                return null;
            }
            var target = FindTransform(rootObject.transform, path);
            // Null when the path or the component is not there.
            return target != null ? target.GetComponent<T>() : null;
        }

        /// <summary>
        /// The first part of a '/' path is searched breadth first from the object itself, by exact
        /// name and then by name prefix; later parts are direct children.
        /// </summary>
        public static Transform FindTransform(Transform rootTransform, string path)
        {
            // Example: "Panel/Button" finds the shallowest object named Panel, or else the first
            // whose name starts with Panel, then that object's direct child Button. An empty first
            // part matches the root itself by prefix.
            var names = path.Split('/');
            var current = SearchDescendant(rootTransform, names[0], false) ?? SearchDescendant(rootTransform, names[0], true);
            for (var i = 1; i < names.Length && current != null; i++)
            {
                current = current.Find(names[i]);
            }
            return current;
        }

        private static Transform SearchDescendant(Transform rootTransform, string name, bool prefix)
        {
            // The search is breadth first with the root included, so the shallowest match wins
            // and, at equal depth, the earlier sibling wins.
            var queue = new Queue<Transform>();
            queue.Enqueue(rootTransform);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (prefix ? current.name.StartsWith(name) : current.name == name)
                {
                    return current;
                }
                for (var i = 0; i < current.childCount; i++)
                {
                    queue.Enqueue(current.GetChild(i));
                }
            }
            return null;
        }

        // 親子付け(ローカルの配置とレイヤーは親に合わせる)
        public static void AttachObject(GameObject target, GameObject parent)
        {
            if (target == null || parent == null)
            {
                return;
            }
            // With worldPositionStays false the local position, rotation and scale are kept, so
            // the target moves with the parent; only the target's own layer changes, not its
            // children's.
            target.transform.SetParent(parent.transform, false);
            target.layer = parent.layer;
        }

        // 2D位置へ移動(奥行きは指定値)
        public static void MoveToPosition2D(GameObject target, Vector3 position, Vector2 offset, float depth)
        {
            if (target == null)
            {
                return;
            }
            // The offset shifts x and y; z is replaced by depth and position.z is ignored.
            target.transform.position = new Vector3(position.x + offset.x, position.y + offset.y, depth);
        }

        public static float GetAbs(float value)
        {
            return value < 0f ? -value : value;
        }
    }
}
