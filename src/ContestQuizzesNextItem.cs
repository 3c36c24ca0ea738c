/*
 * Row view for an upcoming contest. setData stores the item and fills the logo, title and
 * start-time label; updateView reads that stored item, so setData must come first.
 */
using UnityEngine;

public class ContestQuizzesNextItem : MonoBehaviour
{
    ContestQuizzesItemInfo _info;

    [SerializeField]
    private UITexture _logo;
    [SerializeField]
    private UILabel _lableTitle;
    [SerializeField]
    private UILabel _lableTime;

    public void setData(ContestQuizzesItemInfo info)
    {
        _info = info;
        updateView();
    }

    public void updateView()
    {
        string resPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_info.logoIcon, Cute.ResourcesManager.AssetLoadPathType.ContestQuizzes);
        _logo.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(resPath, true);
        _lableTitle.text = _info.title;
        // A prefix text followed by the start-time string that was built when startTime was set.
        _lableTime.text = Wizard.Data.SystemText.Get("Nt_ContestQuizzes_016") + _info.startTimeStr;
    }

}
