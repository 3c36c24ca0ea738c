/*
 * Plain node that adds nothing to FlObjectBase; FlRoot makes one for any child that matches no
 * other type.
 */
using UnityEngine;

namespace MELVEFEN.Main
{
    // 汎用オブジェクト(ヌル・当たり判定・位置マーカー)
    public class FlObject : FlObjectBase
    {
        public FlObject(FlRoot root, GameObject gameObject, FlBase parent, FlObjectParameter parameter) : base(root, gameObject, parent, parameter)
        {
        }
    }
}
