/*
 * Shows the list of room invitations held by the competition manager in a grid of reusable rows.
 * On Start it subscribes to INVITE_LIST_UPDATE, asks the manager for the list and draws whatever
 * list the manager already holds. Each update event shows the loading overlay, gathers the emblem,
 * rank and degree asset paths of every inviter (plus material and mask for premium ones) into
 * bundleList, loads them as a group, then redraws and closes the overlay. The listener and the
 * loaded group are released in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;
using System.Linq;

public class OCFastCompetitionJoin : MonoBehaviour 
{
    public UIGrid Grid;
    public OCFastCompetitionJoinItem Item;
    public GameObject nodataObj;

    void Start()
    {
        // Subscribing before the request means an update event raised by that request reaches
        // updateUICallBack.
        initEventListener();
        requestData();
        // This first draw uses the manager's current list without going through loadResource.
        updateUI();
    }

    void OnDestroy()
    {
        // The method group builds a new delegate, but delegates with the same method and target
        // compare equal, so this removes the one added in initEventListener.
        OCFastCompetitionManager.GetInstance().RemoveProtocolListener(OCFastCompetitionManager.EventType.INVITE_LIST_UPDATE, updateUICallBack);
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(bundleList);
    }

    private void initEventListener()
    {
        OCFastCompetitionManager.GetInstance().AddProtocolListener(OCFastCompetitionManager.EventType.INVITE_LIST_UPDATE, updateUICallBack);
    }

    private void requestData()
    {
        OCFastCompetitionManager.GetInstance().GetOCFastInviteList();
    }

    /// <summary>
    /// The event payload is ignored; the list is always read back from the manager.
    /// </summary>
    private void updateUICallBack(LitJson.JsonData data = null)
    {
        loadResource(updateUI);
    }

    /// <summary>
    /// Accumulates across updates and is released as a whole in OnDestroy.
    /// </summary>
    private List<string> bundleList = new List<string>();

    private void loadResource(System.Action callback = null)
    { 
        //loadingUI是锁屏的
        UIManager.GetInstance().createInSceneCenterLoading();

        var inviteList = OCFastCompetitionManager.GetInstance().OCFastCompetitionInviteList;

        var resMgr = Cute.Toolbox.ResourcesManager;

        // Paths are appended to those gathered by earlier updates.
        for (int i = 0; i < inviteList.Count; ++i)
        {
            OCFastCompetitionInvitor invitor = inviteList[i];

            string advantage_emblem = resMgr.GetAssetTypePath(invitor.own_info.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S);
            string advantage_rank = resMgr.GetAssetTypePath(invitor.own_info.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
            string advantage_degree = resMgr.GetAssetTypePath(invitor.own_info.Degree.ToString(), ResourcesManager.AssetLoadPathType.Degree_S);

            bundleList.Add(advantage_emblem);
            bundleList.Add(advantage_rank);
            bundleList.Add(advantage_degree);

            // Premium emblems and degrees also need their material and mask assets.
            if (Wizard.Data.Master.EmblemMgr.IsPremium(invitor.own_info.UserEmblemID))
            {
                bundleList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(invitor.own_info.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.EmblemMaterial));
                bundleList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(invitor.own_info.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.EmblemMask));
            }
            if (Wizard.Data.Master.DegreeMgr.IsPremium(invitor.own_info.Degree))
            {
                bundleList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(invitor.own_info.Degree.ToString(), ResourcesManager.AssetLoadPathType.DegreeMaterial));
                bundleList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(invitor.own_info.Degree.ToString(), ResourcesManager.AssetLoadPathType.DegreeMask));
            }
        }

        // Drops repeats from inviters sharing an emblem, rank or degree and from earlier updates,
        // e.g. two inviters of rank 5 keep a single "05" rank path.
        bundleList = bundleList.Distinct().ToList();

        // The whole accumulated list is passed each time; the overlay is closed only after the
        // callback, so the redraw happens while the screen is locked.
        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(bundleList, () =>
        {
            //回掉
            callback.Call();

            //关闭loadingUI
            UIManager.GetInstance().closeInSceneCenterLoading();
        });
    }

    /// <summary>
    /// Hides every existing row, then reuses or creates one per invitation in order: with 5 rows
    /// and 3 invitations, rows 0–2 are reused and 3–4 stay hidden; with 7 invitations, 2 new rows
    /// are added.
    /// </summary>
    private void updateUI()
    {
        int hasItemCount = Grid.transform.childCount;
        int i = 0;
        for (i = 0; i < hasItemCount; ++i)
        {
            Grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        var inviteList = OCFastCompetitionManager.GetInstance().OCFastCompetitionInviteList;
        for (i = 0; i < inviteList.Count; ++i)
        {
            GameObject go = null;
            if (i < hasItemCount)
            {
                go = Grid.transform.GetChild(i).gameObject;
            }
            else
            {
                go = NGUITools.AddChild(Grid.gameObject, Item.gameObject);
            }

            go.SetActive(true);

            go.GetComponent<OCFastCompetitionJoinItem>().UpdateUI(inviteList[i]);
        }

        Grid.Reposition();

        // The empty-list placeholder shows only when there are no invitations.
        nodataObj.SetActive(inviteList.Count <= 0);
    }
}
