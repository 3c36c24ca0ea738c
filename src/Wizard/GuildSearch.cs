/*
 * Lists guilds returned by a server search and lets the user change the filters, join or apply to
 * a guild, or create one. OpenCategory resets the four filter fields to their empty values and
 * searches; the filter dialog writes new values into the same fields and searches again. Each
 * result runs LoadImages, which releases the previous emblems and loads one small emblem per
 * distinct emblem id before the scroll view is rebuilt. Start wires the filter and create buttons,
 * and both joining and creating end in RefreshGuildInfo on the guild manager.
 */
namespace Wizard
{
    using Cute;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using Wizard.Scripts.Network.Data;
    using Wizard.Scripts.Network.Data.TaskData.Guild;

    public class GuildSearch : GuildCategoryBase
    {
        [SerializeField]
        private UIButton _btnCreateGuild;
        [SerializeField]
        private UIButton _btnFilter;
        [SerializeField]
        private GameObject _guildSearchDialog;
        [SerializeField]
        private SimpleScrollViewUI _guildListScrollView;
        [SerializeField]
        private UILabel _labelNoGuild;
        [SerializeField]
        private GameObject _joinGuildDialogPrefab;
        /// <summary>
        /// Results of the last search; row indexes from the scroll view index into it.
        /// </summary>
        private List<GuildDetailInfo> _searchGuildList;
        /// <summary>
        /// Current filter values. They persist between searches, so the filter dialog opens with
        /// them.
        /// </summary>
        private string _searchGuildName;
        private int _searchActivity;
        private int _searchJoinCondition;
        private int _searchMemberNum;
        /// <summary>
        /// Filter values for "no filter", set by OpenCategory. 0 is the first drumroll entry in
        /// GuildSearchDialog, which shows the same text key for each unset choice.
        /// </summary>
        private readonly string SEARCH_GUILD_NAME_EMPTY = string.Empty;
        private readonly int SEARCH_ACTYVITY_EMPTY = 0;
        private readonly int SEARCH_JOIN_CONDITION_EMPTY = 0;
        private readonly int SEARCH_MEMBER_NUM_EMPTY = 0;
        private List<string> _loadedResourceList = new List<string>();

        public override void CloseCategory()
        {
            this.UnloadImages();
            UnityEngine.Object.Destroy(base.gameObject);
        }

        private void GetSearchGuildList(Action onFinish = null)
        {
            // The search is sent only when EnvSDK.instance.ReviewNickname returns true for the
            // name. Otherwise an error dialog with a fixed id is shown and the current list stays
            // as it is.
            if (EnvSDK.instance.ReviewNickname(this._searchGuildName, null, 6))
            {
                GuildSearchTask task = new GuildSearchTask();
                task.SetParameter(this._searchGuildName, this._searchActivity, this._searchJoinCondition, this._searchMemberNum);
                base.StartCoroutine(Toolbox.NetworkManager.Connect(task, delegate (NetworkTask.ResultCode code) {
                    // The results are stored first, because LoadImages and InitializePlate read
                    // _searchGuildList.
                    this._searchGuildList = task._searchGuildList;
                    this.UpdateSearchGuildList(onFinish);
                }, null, null, true, false, true, true));
            }
            else
            {
                ErrorDialog.Dialog.Create(0xcf);
            }
        }

        /// <summary>
        /// isFull compares the row's member count with MaxMemberNum from the guild manager's own
        /// guild info, e.g. 30 members against a max of 30 gives true. It fills SetRightButton's
        /// third argument, the slot ONLY_INVITE sets to true with no action.
        /// </summary>
        private void InitializePlate(int index, GameObject plate)
        {
            GuildListPlate guildListPlate = plate.GetComponent<GuildListPlate>();
            GuildDetailInfo guildInfo = this._searchGuildList[index];
            guildListPlate.SetLayout(GuildListPlate.PlateLayout.ONE_BUTTON);
            guildListPlate.SetGuildInfoText(guildInfo, this._guildManager.GuildInfo.Common);
            SystemText systemText = Data.SystemText;
            bool isFull = guildInfo.MemberNum >= this._guildManager.GuildInfo.Common.MaxMemberNum;
            switch (guildInfo.JoinCondition)
            {
                // FREE and APPROVAL open the same join dialog prefab as a child of this object and
                // differ only in their text keys. Both refresh guild info when the dialog calls
                // back.
                case GuildDetailInfo.JoinConditionType.FREE:
                    guildListPlate.SetRightButton(systemText.Get("Guild_Find_List_0014"), delegate {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                        NGUITools.AddChild(base.gameObject, this._joinGuildDialogPrefab).GetComponent<GuildJoinDialog>().Create(guildInfo, false, systemText.Get("Guild_Find_List_0017"), systemText.Get("Guild_Find_List_0018", new string[] { guildInfo.GuildName }), systemText.Get("Guild_Find_List_0019"), delegate {
                            this._guildManager.RefreshGuildInfo(null);
                        });
                    }, isFull);
                    break;

                case GuildDetailInfo.JoinConditionType.APPROVAL:
                    guildListPlate.SetRightButton(systemText.Get("Guild_Find_List_0015"), delegate {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                        NGUITools.AddChild(base.gameObject, this._joinGuildDialogPrefab).GetComponent<GuildJoinDialog>().Create(guildInfo, false, systemText.Get("Guild_Find_List_0020"), systemText.Get("Guild_Find_List_0021", new string[] { guildInfo.GuildName }), systemText.Get("Guild_Find_List_0022"), delegate {
                            this._guildManager.RefreshGuildInfo(null);
                        });
                    }, isFull);
                    break;

                // Invite-only rows get a label and no click action.
                case GuildDetailInfo.JoinConditionType.ONLY_INVITE:
                    guildListPlate.SetRightButton(systemText.Get("Guild_Find_List_0016"), null, true);
                    break;
            }
        }

        /// <summary>
        /// The previous emblems are released first. Then one Emblem_S path is collected per
        /// distinct emblem id; the Contains check means three guilds sharing one emblem id give one
        /// path. These load as a single group.
        /// </summary>
        private IEnumerator LoadImages(Action callBack = null)
        {
            this.UnloadImages();
            for (int i = 0; i < this._searchGuildList.Count; i++)
            {
                GuildDetailInfo info = this._searchGuildList[i];
                string assetTypePath = Toolbox.ResourcesManager.GetAssetTypePath(info.GuildEmblemId.ToString(), ResourcesManager.AssetLoadPathType.Emblem_S, false);
                if (!this._loadedResourceList.Contains(assetTypePath))
                {
                    this._loadedResourceList.Add(assetTypePath);
                }
            }
            // With no results nothing loads, but callBack still runs, so the empty label is shown.
            if (this._loadedResourceList.Count > 0)
            {
                yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(this._loadedResourceList, null, true));
            }
            callBack.Call();
        }

        private void OnClickCreateGuild()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // OnSuccessCreateGuild is passed as the creation dialog's completion action.
            GuildSettingDialog.Create_GuildCreate(new Action(this.OnSuccessCreateGuild));
        }

        private void OnSuccessCreateGuild()
        {
            // RefreshGuildInfo waits until the confirmation dialog closes.
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Find_List_0027"), "", null, "").OnClose += delegate {
                this._guildManager.RefreshGuildInfo(null);
            };
        }

        /// <summary>
        /// Opens a medium dialog that embeds the filter prefab, seeded with the current filters.
        /// The filter fields are copied back and the search rerun only in the blue button's
        /// handler, so cancelling leaves them unchanged.
        /// </summary>
        private void OnClickFilterBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("Guild_Find_List_0001"));
            dialog.SetSize(DialogBase.Size.M);
            GameObject searchDialogObj = UnityEngine.Object.Instantiate(this._guildSearchDialog);
            dialog.SetObj(searchDialogObj);
            GuildSearchDialog searchDialog = searchDialogObj.GetComponent<GuildSearchDialog>();
            // Argument order is name, join condition, activity, member number, matching
            // GuildSearchDialog.Create's parameters.
            searchDialog.Create(dialog, this._searchGuildName, this._searchJoinCondition, this._searchActivity, this._searchMemberNum);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Guild_Find_List_0009"), null, null, null);
            dialog.onPushButton1 = delegate {
                this._searchGuildName = searchDialog.GuildName;
                this._searchActivity = searchDialog.ActivityType;
                this._searchJoinCondition = searchDialog.JoinCondition;
                this._searchMemberNum = searchDialog.MemberNumIndex;
                this.GetSearchGuildList(null);
            };
        }

        public override void OpenCategory(Action onOpenFinCallBack)
        {
            this._searchGuildName = this.SEARCH_GUILD_NAME_EMPTY;
            this._searchActivity = this.SEARCH_ACTYVITY_EMPTY;
            this._searchJoinCondition = this.SEARCH_JOIN_CONDITION_EMPTY;
            this._searchMemberNum = this.SEARCH_MEMBER_NUM_EMPTY;
            this.GetSearchGuildList(onOpenFinCallBack);
        }

        public override void ReadyCloseCategory()
        {
        }

        /// <summary>
        /// Clear runs before Add, so each button ends up with just this one handler.
        /// </summary>
        private void Start()
        {
            EventDelegate.Callback funcObj = delegate {
                this.OnClickFilterBtn();
            };
            EventDelegate.Callback createGuildCallback = delegate {
                this.OnClickCreateGuild();
            };
            this._btnFilter.onClick.Clear();
            this._btnFilter.onClick.Add(new EventDelegate(funcObj));
            this._btnCreateGuild.onClick.Clear();
            this._btnCreateGuild.onClick.Add(new EventDelegate(createGuildCallback));
        }

        /// <summary>
        /// Releases this tab's emblem group and empties the list, so a second call does nothing.
        /// </summary>
        private void UnloadImages()
        {
            if (this._loadedResourceList.Count > 0)
            {
                Toolbox.ResourcesManager.RemoveAssetGroup(this._loadedResourceList);
                this._loadedResourceList.Clear();
            }
        }

        /// <summary>
        /// Shows the list or the no-guild label once the emblems have loaded. Unlike the request
        /// list, no notification count is updated.
        /// </summary>
        private void UpdateSearchGuildList(Action onFinish = null)
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            base.StartCoroutine(this.LoadImages(delegate {
                if (this._searchGuildList.Count > 0)
                {
                    this._guildListScrollView.SetVisiable(true);
                    this._guildListScrollView.CreateScrollView(this._searchGuildList.Count, new Action<int, GameObject>(this.InitializePlate));
                    this._labelNoGuild.gameObject.SetActive(false);
                }
                else
                {
                    this._guildListScrollView.SetVisiable(false);
                    this._labelNoGuild.gameObject.SetActive(true);
                }
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                onFinish.Call();
            }));
        }
    }
}
