/*
 * Exposes a serialized BoxCollider reference read-only with an editor setter, and RequireComponent
 * makes Unity keep a BoxCollider on the object.
 */
using UnityEngine;


namespace Wizard {
    [RequireComponent(typeof(BoxCollider))]
    public class WebViewScreen : MonoBehaviour {
        [SerializeField]
        BoxCollider curBoxCollider;
        public BoxCollider CurBoxCollider { get { return curBoxCollider; } }

        public void EditorSetBoxCollieder(BoxCollider setBoxCollider) {
            curBoxCollider = setBoxCollider;
        }
    }
}
