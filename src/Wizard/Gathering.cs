/*
 * Shows the gathering screen, which has two panels: one for players who have not joined a
 * gathering and one for players who are in one. On first start it sets up and hides both panels,
 * clears the matching badge and asks the server for the player's own gathering info. When that
 * reply arrives, Initialize picks the panel from the returned role, builds the top bar and its
 * back route, and waits until the shared background has loaded before telling UIManager the view
 * is ready.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

namespace Wizard
{
public class Gathering : UIBase
{
    [SerializeField] GatheringEntry _entryRoot = null;
	[SerializeField] GatheringJoining _joiningRoot = null;

    /// <summary>
    /// Both panels start hidden because which one to show is only known after the self-info request
    /// answers. base.onFirstStart runs after IsShowFooterMenu is set, so the base class sees the
    /// footer flag.
    /// </summary>
    public override void onFirstStart()
	{
		_entryRoot.InitializeUI();
		_joiningRoot.InitializeUI();
		_entryRoot.gameObject.SetActive(false);
        _joiningRoot.gameObject.SetActive(false);
        IsShowFooterMenu = true;

        base.onFirstStart();

        // MyPage data can be null here, so the badge is cleared only when it exists. Opening this
        // screen counts as seeing the matching notification.
        if (Data.MyPage.data != null)
        {
            Data.MyPage.data.GatheringMyPageInfo.IsMatchingNotification = false;
            UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();
        }

        // Initialize runs only from this request's completion callback, so everything that depends
        // on the player's role waits for the server reply.
        GatheringGetSelfInfoTask task = new GatheringGetSelfInfoTask(false);
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task,
            code => Initialize(task)));
    }

    /// <summary>
    /// 戻るボタン用の遷移データを作成.
    /// </summary>
    private UIManager.ChangeViewSceneParam CreateBackButtonParam()
    {
        // The back button returns to MyPage on menu tab 3 and then opens the gathering action menu
        // once the scene change has finished.
        return new UIManager.ChangeViewSceneParam()
        {
            MyPageMenuIndex = 3,
            OnFinishChangeView = () =>
            {
                MyPageMenu.Instance.GoToGatheringActionMenu();
            },
        };
    }

    /// <summary>
    /// Takes the same route as CreateBackButtonParam, but starts the scene change right away and
    /// needs no instance.
    /// </summary>
    public static void BackToMyPageForDrop()
    {
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.MyPageMenuIndex = 3;
        param.OnFinishChangeView = () =>
        {
            MyPageMenu.Instance.GoToGatheringActionMenu();
        };
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, param);
    }

    /// <summary>
    /// A role of NONE means the player is not in a gathering and gets the entry panel with its
    /// title. Any other role gets the joining panel and its title.
    /// </summary>
    void Initialize(GatheringGetSelfInfoTask task)
    {
        GatheringInfo info = task.Info;
        string title = "";
        if (info.Role == GatheringRule.eRole.NONE)
        {
           _entryRoot.Initialize(task);
            title = Data.SystemText.Get("Gathering_0002");
        }
        else
        {
            _joiningRoot.Initialize();
            title = Data.SystemText.Get("Gathering_0034");
        }

        _entryRoot.gameObject.SetActive(info.Role == GatheringRule.eRole.NONE);
        _joiningRoot.gameObject.SetActive(info.Role != GatheringRule.eRole.NONE);
        // The joining panel always receives the self info, even when the entry panel is the one
        // made active.
        _joiningRoot.OnReceiveSelfInfo(info);

        var ui = UIManager.GetInstance().CreateTopBar(gameObject, title, UIManager.ViewScene.MyPage, true, CreateBackButtonParam());
        ui.gameObject.layer = LayerMask.NameToLayer("MyPage");

        StartCoroutine(WaitForCommonBackGround(() =>
        {
            UIManager.GetInstance().OnReadyViewScene();
        }));
    }

    /// <summary>
    /// Polls once per frame. It waits first for the background load flag and then for its effects
    /// to finish loading. onComplete runs only after both are done, and it may be null.
    /// </summary>
    IEnumerator WaitForCommonBackGround(System.Action onComplete)
    {
        while (!CommonBackGround.Instance.IsFinishLod)
        {
            yield return null;
        }
        while (!CommonBackGround.Instance.IsFinishEffectLoading())
        {
            yield return null;
        }
        if (onComplete != null)
        {
            onComplete();
        }
    }

    public override bool IsUseCommonBackground()
    {
        return true;
    }
}
}
