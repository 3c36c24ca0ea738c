/*
 * Text node that adds nothing to FlObjectBase; FlRoot makes one for "TXT_" names or the Text type.
 */
using UnityEngine;

namespace MELVEFEN.Main
{
    // テキストオブジェクト(描画はオブジェクトのレンダラーが行う)
    public class FlText : FlObjectBase
    {
        public FlText(FlRoot root, GameObject gameObject, FlBase parent, FlObjectParameter parameter) : base(root, gameObject, parent, parameter)
        {
        }
    }
}
