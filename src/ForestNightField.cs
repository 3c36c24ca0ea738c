/*
 * Forest night background that reuses ForestField's build, opening, gimmick and shake, changing
 * only FieldId to FOREST_NIGHT and FieldEffectId to 1.
 */
using UnityEngine;

/// <summary>
///背景フィールド管理(フォレスト夜)
/// </summary>
public class ForestNightField : ForestField
{
    ///////////////////
    #region 変数
    #endregion 変数


    ///////////////////
    #region パブリック変数

    public ForestNightField(string bgmId = "NONE") : base(bgmId)
    {
    }


    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId { get { return (int)BattleDefine.FIELD_ID.FOREST_NIGHT; } }


    public override int FieldEffectId => 1;

    #endregion パブリック変数


    ///////////////////
    #region パブリック関数
    #endregion ///////////


    ///////////////////
    #region プライベート関数
    #endregion ///////////////////
}
