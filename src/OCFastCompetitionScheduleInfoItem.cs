/*
 * Drives one row of the competition schedule. init copies a schedule entry into labels and uses
 * the entry state and the current time to decide what the row's button does: sign up, enter or
 * show results. Otherwise HideButton turns the button into a plain text label. Sign-up and refresh
 * requests update the remaining slots shown here and write the count back into the shared schedule
 * list. The result button either opens a dialog or adds a result view inside the watch screen.
 */
using System;
using UnityEngine;
using Wizard;

public class OCFastCompetitionScheduleInfoItem : MonoBehaviour
{
    /// <summary>
    /// Mirrors competition_result_type: Normal is 0 and Rank is 1, and only Normal opens the result
    /// dialog.
    /// </summary>
    private enum ResultType
    {
        Normal,
        Rank
    }

    public UISprite _gradeIcon;
    public UILabel _name;
    public UILabel _location;
    public UILabel _time;
    public UILabel _leftNumber;
    public UIButton _webButton;
    public GameObject _btn;

    public OCFastCompetitionResultTitle OCFastCompetitionResultTitle;

    public GameObject offlineRaceEntryRoot;
    public GameObject OCFastCompetitionResult;
    private GameObject OCFastWatch;
    /// <summary>
    /// Passed to the sign-up check and carries RefreshLeftNumber, which init adds on each call.
    /// </summary>
    private Action callBack;
    /// <summary>
    /// Values of data.state after the cast to int; any other state matches no case and leaves the
    /// button as the prefab set it.
    /// </summary>
    private const int none = 0;
    private const int competiting = 1;
    private const int over = 2;
    private string date;
    private int competitionID;
    private int round;
    private int roomID;
    private DateTime nowTime;
    /// <summary>
    /// Remaining sign-up slots: -1 gets its own text and still allows sign-up, while 0 hides the
    /// button.
    /// </summary>
    private int leftNumber;

    public void init(OCFastCompetitonScheduleDetail data)
    {
        _gradeIcon.spriteName = string.Format("nt_offline_race_icon_grade_{0}", data.grade.ToLower());
        _name.text = data.name;
        _location.text = data.location;
        _time.text = DateTime.Parse(data.begin_time).ToString("HH:mm");
        date = DateTime.Parse(data.begin_time).ToString("MM月dd日");
        competitionID = data.competiton_id;
        round = data.round;
        roomID = data.room_id;
        // The user time is read once, and every time rule in this row uses this snapshot; the
        // rules are not checked again later.
        nowTime = PlayerStaticData.UserTime.GetNowTime();
        leftNumber = data.signup_left_num;

        // Looked up by tag on each init; the enter and result handlers use it.
        OCFastWatch = GameObject.FindGameObjectWithTag("OCFastWatch");
        callBack += RefreshLeftNumber;

        if (string.IsNullOrEmpty(data.introduction_url))
            _webButton.gameObject.SetActive(false);
        else
        {
            _webButton.gameObject.SetActive(true);
            UIEventListener.Get(_webButton.gameObject).onClick = (go) =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(data.introduction_url);
            };
        }


        switch ((int)data.state)
        {
            // After sign-up has closed and within the last 24 hours before the start, the row
            // shows Nt_Offline_312. With a 12:00 start and now at 13:00 the day before, now + 24h
            // is 13:00 on the start day, past 12:00, so this text shows. At 11:00 the day before
            // it does not, and the row falls through to Nt_Offline_301.
            case none:
                if (nowTime.CompareTo(Convert.ToDateTime(data.signup_end_time)) > 0 && nowTime.CompareTo(Convert.ToDateTime(data.begin_time)) < 0)
                {
                    if (nowTime.AddHours(24).CompareTo(Convert.ToDateTime(data.begin_time)) > 0)
                    {
                        HideButton(Data.SystemText.Get("Nt_Offline_312"));
                        return;
                    }
                }
                // Sign-up is offered only on round 1, and only while now lies inside the sign-up
                // window, both ends included.
                if (nowTime.CompareTo(Convert.ToDateTime(data.signup_begin_time)) >= 0 && nowTime.CompareTo(Convert.ToDateTime(data.signup_end_time)) <= 0 && round == 1)
                {
                    if (leftNumber > 0 || leftNumber == -1)
                    {
                        _leftNumber.text = leftNumber > 0 ? Data.SystemText.Get("Nt_Offline_305", new string[] { leftNumber.ToString() }) 
                                                          : Data.SystemText.Get("Nt_Offline_315");
                        _btn.GetComponent<UISprite>().spriteName = "btn_common_03_s_off";
                        _btn.GetComponentInChildren<UILabel>().text = Data.SystemText.Get("Nt_Offline_302");
                        UIEventListener.Get(_btn).onClick = OnClickSignUp;
                        return;
                    }
                    else
                    {
                        HideButton(Data.SystemText.Get("Nt_Offline_311"));
                        return;
                    }
                }
                else
                {
                    // Reached when sign-up is not open or the round is not 1, unless the 24-hour
                    // case above applied first.
                    HideButton(Data.SystemText.Get("Nt_Offline_301"));
                    return;
                }
            case competiting:
                _btn.GetComponent<UISprite>().spriteName = "btn_common_02_s_off";
                _btn.GetComponentInChildren<UILabel>().text = Data.SystemText.Get("Nt_Offline_303");
                UIEventListener.Get(_btn.gameObject).onClick = OnClickEnterCompetition;
                break;
            case over:
                // Results stay reachable until result_display_end_time; after that the row only
                // shows Nt_Offline_307.
                if (DateTime.Parse(data.result_display_end_time).CompareTo(nowTime) < 0)
                {
                    HideButton(Data.SystemText.Get("Nt_Offline_307"));
                    return;
                }
                else
                {
                    _btn.GetComponent<UISprite>().spriteName = "btn_common_01_s_off";
                    _btn.GetComponentInChildren<UILabel>().text = Data.SystemText.Get("Nt_Offline_304");
                    UIEventListener.Get(_btn.gameObject).onClick = OnClickResult;
                }
                break;
        }

    }
    /// <summary>
    /// Requests the sign-up info for this competition, then hands the entry root, the name and
    /// callBack to the sign-up check. The button is hidden if the fetched remaining count is
    /// already 0.
    /// </summary>
    private void OnClickSignUp(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        Wizard.OfflineSignupInfoTask task = new Wizard.OfflineSignupInfoTask();
        task.SetParameter(competitionID.ToString());
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (r) =>
        {
            UIManager.GetInstance().CheckSignUp(offlineRaceEntryRoot, _name.text, callBack);
            if (Data.ArenaData.OfflineRaceData.signup_left_num == 0)
            {
                HideButton(Data.SystemText.Get("Nt_Offline_311"));
            }
        }));
    }
    /// <summary>
    /// Loads the results for this competition and round into the shared schedule data before
    /// reading competition_result_type and resultList from it.
    /// </summary>
    private void OnClickResult(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        OCFastCompetitionResultTask task = new OCFastCompetitionResultTask();
        task.SetParameter(competitionID, round);
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (r) =>
        {

            if (Data.OCFastCompetitionSchedule.competition_result_type == (int)ResultType.Normal)
            {
                OCFastCompetitionResultTitle informationPopup = Instantiate<OCFastCompetitionResultTitle>(OCFastCompetitionResultTitle);
                DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose();
                dialogBase.SetSize(DialogBase.Size.XL);
                dialogBase.SetPanelDepth(100);
                dialogBase.SetTitleLabel(Data.SystemText.Get("Nt_Offline_317"));
                dialogBase.SetObj(informationPopup.gameObject);
                dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                UIManager.GetInstance().createInSceneCenterLoading();
                informationPopup.init(date, _name.text, Data.OCFastCompetitionSchedule.resultList);
            }
            else
            {
                // Other result types hide the watch screen's schedule panel and add the result
                // view under the watch screen instead of opening a dialog.
                OCFastWatch.GetComponent<OCFastCompetitionWatchUI>().schedule.SetActive(false);
                NGUITools.AddChild(OCFastWatch, OCFastCompetitionResult);
            }
        }));
    }
    /// <summary>
    /// A non-zero roomID enters that room directly; 0 switches the watch screen to view 0 instead.
    /// </summary>
    private void OnClickEnterCompetition(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        if (roomID != 0)
        {
            OCFastCompetitionManager.GetInstance().EnterOCFastRoom(roomID,"",false);
        }
        else
            OCFastWatch.GetComponent<OCFastCompetitionWatchUI>().ChangeView(0);
    }
    /// <summary>
    /// Turns the button into a plain text label: the sprite and button are turned off, the click
    /// handler is removed and the slot text is cleared.
    /// </summary>
    private void HideButton(string text)
    {
        _leftNumber.text = null;
        _btn.GetComponent<UISprite>().enabled = false;
        _btn.GetComponent<UIButton>().enabled = false;
        UIEventListener.Get(_btn).onClick = null;
        _btn.GetComponentInChildren<UILabel>().text = text;
    }
    /// <summary>
    /// Fetches the remaining slots again. A count of -1 leaves the slot label as it was, and 0
    /// hides the button.
    /// </summary>
    private void RefreshLeftNumber()
    {
        Wizard.OfflineSignupInfoTask task = new Wizard.OfflineSignupInfoTask();
        task.SetParameter(competitionID.ToString());
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (r) =>
        {
            leftNumber = Data.ArenaData.OfflineRaceData.signup_left_num;
            if (leftNumber > 0)
            {
                _leftNumber.text = Data.SystemText.Get("Nt_Offline_305", new string[] { leftNumber.ToString() });
            }
            if (leftNumber == 0)
            {
                HideButton(Data.SystemText.Get("Nt_Offline_311"));
            }
            // Writes the count back to round 1 of this competition in the shared allList, so the
            // schedule data matches what this row shows.
            foreach (var item in Data.OCFastCompetitionSchedule.allList)
            {
                if (item.competiton_id == competitionID && item.round == 1)
                {
                    item.signup_left_num = leftNumber;
                }
            }
        }));
    }
}
