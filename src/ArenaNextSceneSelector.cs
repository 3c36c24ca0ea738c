/*
 * Sets up the mission, home and retry buttons of the battle result screen after an arena battle,
 * and slides the button grid into view. Setup runs first and rewires all three buttons, then Show
 * animates the grid and starts the controller's finish routine. The mission button loads mission
 * data before it builds the list. The home button leaves for My Page only once per instance. The
 * retry button picks where to go from the current battle type.
 */
using UnityEngine;

public class ArenaNextSceneSelector : INextSceneSelector
{
    /// <summary>
    /// Result screen controller; its buttons, its button grid and its coroutine host are all used
    /// here. It is set once, in the constructor.
    /// </summary>
    private BattleResultUIController m_battleResultNewControl;
    /// <summary>
    /// Latch set on the first home press, so later presses do nothing.
    /// </summary>
    private bool _movingToMyPage;

    public ArenaNextSceneSelector(BattleResultUIController battleResultControl)
    {
		m_battleResultNewControl = battleResultControl;
        _movingToMyPage = false;
    }

    /// <summary>
    /// Each button's onClick list is cleared before its handler is added. So if Setup runs again,
    /// each button still has one handler and they do not pile up.
    /// </summary>
    public void Setup(bool isWin, GameObject gameObject)
	{
		m_battleResultNewControl.MissionBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0200");
        m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.MissionBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            // The loading indicator covers the wait for the mission request. The list is built
            // only in the success callback. Request failures and error codes go to the shared
            // BaseTask handlers.
            UIManager.GetInstance().createInSceneCenterLoading();
            Wizard.MissionInfoTask missionInfoTask = GameMgr.GetIns().GetMissionInfoTask();
            missionInfoTask.SetParameter();
            m_battleResultNewControl.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
                missionInfoTask
                , (Cute.NetworkTask.ResultCode error) =>
                {
                    m_battleResultNewControl.CreateMissionList();
                }
                , Wizard.BaseTask.OnRequestFailed, Wizard.BaseTask.OnFailedErrorCode));
        }));

		m_battleResultNewControl.HomeBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0202");
        m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.HomeBtnObj.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            MoveToMyPage();
        }));

        // This only changes the label. The four colosseum types share one text key, Sealed has its
        // own key, and every other type uses a third key.
        if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumNormal
            || GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumTwoPick
            || GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumHof
            || GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.ColosseumWindFall)
        {
			m_battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0489");
        }
        else if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Sealed)
        {
            m_battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Sealed_BattleResult_0001");
        }
        else
        {
			m_battleResultNewControl.RetryBtnObj.labels[0].text = Wizard.Data.SystemText.Get("Battle_0203");
		}

		m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Clear();
        m_battleResultNewControl.RetryBtnObj.buttons[0].onClick.Add(new EventDelegate(() => 
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            // TwoPick and Sealed end the battle straight into their own scenes. Any other type,
            // for example ColosseumHof, first runs ColosseumTopTask and ends into the Colosseum
            // scene only after that request calls back.
            if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.TwoPick)
            {
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.TwoPick);
            }
            else if (GameMgr.GetIns().GetDataMgr().m_BattleType == DataMgr.BattleType.Sealed)
            {
                GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Sealed);
            }
            else
            {
                m_battleResultNewControl.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(
                new Wizard.ColosseumTopTask(),
                (Cute.NetworkTask.ResultCode result) =>
                {
                    GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.Colosseum);
                }, null));
            }
        }));
    }

	/// <summary>
	/// Moves the button grid to its stored "ButtonGrid" default position in local space, over 0.5
	/// seconds with an ease-out. It then starts the controller's finish routine without waiting for
	/// the tween.
	/// </summary>
	public void Show()
	{
		iTween.MoveTo(this.m_battleResultNewControl.ButtonGrid.gameObject, iTween.Hash(
			"position", this.m_battleResultNewControl.DefaultPosDict["ButtonGrid"],
			"time", 0.5f,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo));

		this.m_battleResultNewControl.runBattleFinishEndCoNt();
	}

	// マイページへ移動する。
    private void MoveToMyPage()
    {
        // Stops a double press from calling BattleEnd twice.
        if (this._movingToMyPage)
        {
            return;
        }
        this._movingToMyPage = true;

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
        GameMgr.GetIns().GetBattleCtrl().BattleEnd(UIManager.ViewScene.MyPage);
    }
}
