using UnityEngine;

using SinobiFight;
/// <summary>
/// 宮廷(夜)
/// </summary>
public class RoyalPalaceNightField : RoyalPalaceField
{
    // コンストラクタ
    public RoyalPalaceNightField(string bgmId = "NONE") : base(bgmId) { }

    // フィールドID
    public override int FieldId { get { return 14; } }

    // フィールドエフェクトID
    public override int FieldEffectId { get { return 4; } }
}
