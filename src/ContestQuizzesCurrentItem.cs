/*
 * Row view for one current contest. setData stores an item info and fills the logo, title, end
 * time and button label from it. A click on the go button passes that same info to the callback
 * set through setClickGoCallback, and does nothing if no callback is set.
 */
using UnityEngine;

public class ContestQuizzesCurrentItem : MonoBehaviour {

    [SerializeField]
    private UIButton _btnGo;
    [SerializeField]
    private UITexture _logo;
    [SerializeField]
    private UILabel _lableTitle;
    [SerializeField]
    private UILabel _lableTime;
    [SerializeField]
    private UILabel _lableBtnGo;

    public delegate void GoToDetail(ContestQuizzesItemInfo info);

    GoToDetail _clickGoCallBack;
    ContestQuizzesItemInfo _info;

	private void Awake()
	{
        InitBtns();
	}

    void InitBtns()
    {
        // EventDelegate.Set replaces any handlers already on the button, so wiring it once in
        // Awake leaves exactly one handler.
        EventDelegate.Set(_btnGo.onClick, OnClickGo);
    }

    void OnClickGo()
    {
        if (_clickGoCallBack != null)
        {
            _clickGoCallBack(_info);
        }
    }

    public void setClickGoCallback(GoToDetail temp)
    {
        this._clickGoCallBack = temp;
    }

    public void setData(ContestQuizzesItemInfo info)
    {
        _info = info;
        updateView();
    }

    public void updateView()
    {
        _logo.mainTexture = _info.getLogoRes();
        _lableTitle.text = _info.title;
        _lableTime.text = _info.endTimeStr;
        _lableBtnGo.text = _info.getCurrentItemGoLabel();
    }
}
