using UnityEngine;

/// <summary>
///背景フィールド管理(野原暴動)
/// </summary>
class HillRiotingField : HillField
{
    ///////////////////
    #region 変数
    #endregion 変数


    ///////////////////
    #region パブリック変数

    public HillRiotingField(string bgmId = "NONE") : base(bgmId)
    {
    }

    /// <summary>
    /// フィールドID
    /// </summary>
    public override int FieldId { get { return (int)BattleDefine.FIELD_ID.HILL_RIOT; } }

    #endregion パブリック変数


    ///////////////////
    #region パブリック関数
    #endregion ///////////


    ///////////////////
    #region プライベート関数

    #endregion ///////////////////
}
