using UnityEngine;
using SgLibNetFramework;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Spine;

/// <summary>
/// <para>神殿（夜）フィールド</para>
/// </summary>
public class TempleNightField : TempleField
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="bgmId">BGM ID</param>
    public TempleNightField(string bgmId = "NONE") : base(bgmId) {}

    /// <summary>
    /// <para>フィールドID</para>
    /// </summary>
    public override int FieldId
    {
        // Because this is not 5, the monument particles and the TempleField gimmick branch are
        // both skipped for this field.
        get { return 15; }
    }

    /// <summary>
    /// <para>フィールド専用BG・エフェクトのID</para>
    /// </summary>
    public override int FieldEffectId
    {
        // Reuses effect ID 5, sharing the temple field's BG and effects.
        get { return 5; }
    }
}
