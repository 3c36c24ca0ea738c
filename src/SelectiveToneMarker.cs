/*
 * Gives a UI widget its own copy of its material when that material is named
 * SelectiveToneEffectMarker, so later changes to it do not reach other widgets that share the
 * original.
 */
using UnityEngine;


/// <summary>
/// バトルシーン上のUIモデルを判別するマーカー用スクリプト
/// </summary>
public class SelectiveToneMarker : MonoBehaviour
{
    [SerializeField] // マーカーのリファレンス、本来は固定なので調整不可
    private int MarkingRef = 1;

    private UIWidget m_MarkingObject;

    void Start()
    {
        m_MarkingObject = gameObject.GetComponent<UIWidget>();
        // Nothing is copied when there is no widget or no material.
        if (null == m_MarkingObject || null == m_MarkingObject.material)
        {
            return;
        }

        string materialName = m_MarkingObject.material.name;
        if (materialName == "SelectiveToneEffectMarker")
        {
            Material model_material = new Material(m_MarkingObject.material);
            m_MarkingObject.material = model_material;
        }
    }
}
