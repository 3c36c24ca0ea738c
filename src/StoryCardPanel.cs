using UnityEngine;
using Wizard;

/// <summary>
/// Story menu panel with a toggleable ribbon and badge.
/// </summary>
public class StoryCardPanel : MyPageCardPanel
{
    //缘助 

    [SerializeField]
    private GameObject _appealRibbon;
    [SerializeField]
    private GameObject _appealBadge;

    /// <summary>
    /// 缘助 - リボン
    /// </summary>
    /// <param name="inDisp"></param>
    public void DispAppealRibbon(bool inDisp)
    {
        // Shows or hides the ribbon only; the badge is set separately.
        _appealRibbon.SetActive(inDisp);
    }

    /// <summary>
    /// 缘助 - バッジ
    /// </summary>
    /// <param name="inDisp"></param>
    public void DispAppealBadge(bool inDisp)
    {
        _appealBadge.SetActive(inDisp);
    }

}
