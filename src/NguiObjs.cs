/*
 * Holds references to NGUI parts assigned in the inspector, grouped into typed arrays, plus a
 * general object list. It also has a runtime flag that Unity does not serialize, so it starts
 * false on each instance.
 */
using UnityEngine;
using System.Collections.Generic;

//========================================
//レイアウト用コンポーネント[NguiObjs]
//----------------------------------------
//【説明】
//  NGUIObject類に対し[NguiObjs]型の新たな配列を追加した以外は、
//  [UI2DObjs]とほぼ同一です(FindByPathやAssocing系など、[UI2DObjs]の関数は
//  [NguiObjs]の配列に追加していません)
//========================================

public class NguiObjs : MonoBehaviour
{
    //汎用リスト
    [SerializeField]
    public List<GameObject> objs;

    //NGUI配置用
    [SerializeField]
    public UISprite[] sprites;
    [SerializeField]
    public UITexture[] textures;
    [SerializeField]
    public UILabel[] labels;
    [SerializeField]
    public UIButton[] buttons;
    [SerializeField]
    public BoxCollider[] Boxs;
    [SerializeField]
    public UIToggle[] toggles;
    [SerializeField]
    public UIPanel[] panels;
    [SerializeField]
    public UIProgressBar[] progressBars;
    /// <summary>
    /// The three tweens are single references, unlike the element arrays above.
    /// </summary>
    [SerializeField]
    public TweenPosition tweenPosition;
    [SerializeField]
    public TweenScale tweenScale;
    [SerializeField]
    public TweenAlpha tweenAlpha;

    //初期化用フラグ
    [System.NonSerialized]
    public bool flag;
}
