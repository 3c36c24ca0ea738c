/*
 * Runs the guild screen: it loads the player's guild info from the server, builds the category
 * menu from that info, and swaps between category views. Players in a guild get chat, info and
 * member tabs, plus invite and approval tabs when they have the authority. Other players get
 * search, invitation, application and ID-search tabs. Each view is built from its prefab on first
 * open and reused after that. A view opens off screen and is moved into place only when it reports
 * that it has finished opening. Init must run first so the view table exists, and GuildInfo must
 * be loaded before any menu or notification method reads it.
 */
using System.Collections.Generic;
using Cute;
using UnityEngine;
using static Cute.Toolbox;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
    public class GuildManager : MonoBehaviour
    {
        /// <summary>
        /// NONE means no category is shown; GetCategoryView returns null for it.
        /// </summary>
        public enum eCATEGORY
        {
            CHAT,
            GUILD_INFO,
            GUILD_MEMBER,
            GUILD_SEARCH,
            GUILD_ID_SEARCH,
            APPLY_RECEIVED,
            APPLY_OUT,
            INVITE,
            INVITE_RECEIVED,
            NONE,
        }

        /// <summary>
        /// Stays null until the first successful UpdateGuildInfo; every menu and notification
        /// method reads it without checking.
        /// </summary>
        public GuildInfo GuildInfo { get; private set; }
        [SerializeField] private GuildCategoryMenu _categoryMenu;
        [SerializeField] private GameObject _mainMenu;

        [SerializeField] private GuildChat _prefabGuildChat;
        [SerializeField] private GuildInfomation _prefabGuildInfomation;
        [SerializeField] private GuildMember _prefabGuildMember;
        [SerializeField] private GuildSearch _prefabGuildSearch;
        [SerializeField] private GuildIdSearch _prefabGuildIdSearch;
        [SerializeField] private GuildApply _prefabGuildApply;
        [SerializeField] private GuildRequested _prefabGuildRequested;
        [SerializeField] private GuildInvite _prefabGuildInvite;
        [SerializeField] private GuildReceiveInvitation _prefabGuildReceiveInvitation;
        /// <summary>
        /// _currentCategory is the category that has finished opening; _openingCategory is the
        /// latest one requested. They differ while an open is still in progress.
        /// </summary>
        private eCATEGORY _currentCategory = eCATEGORY.NONE;
        private eCATEGORY _openingCategory = eCATEGORY.NONE;

        private Dictionary<eCATEGORY, CategoryView> _tableCategoryView;

        public void Init(System.Action callBack)
        {
            // Holds one view per category except NONE. APPLY_RECEIVED maps to the GuildRequested
            // prefab and APPLY_OUT to the GuildApply prefab.
            _tableCategoryView = new Dictionary<eCATEGORY, CategoryView>
            {
                {eCATEGORY.CHAT, new CategoryView(_prefabGuildChat)},
                {eCATEGORY.GUILD_INFO, new CategoryView(_prefabGuildInfomation)},
                {eCATEGORY.GUILD_MEMBER, new CategoryView(_prefabGuildMember)},
                {eCATEGORY.GUILD_SEARCH, new CategoryView(_prefabGuildSearch)},
                {eCATEGORY.GUILD_ID_SEARCH, new CategoryView(_prefabGuildIdSearch)},
                {eCATEGORY.APPLY_RECEIVED, new CategoryView(_prefabGuildRequested)},
                {eCATEGORY.APPLY_OUT, new CategoryView(_prefabGuildApply)},
                {eCATEGORY.INVITE, new CategoryView(_prefabGuildInvite)},
                {eCATEGORY.INVITE_RECEIVED, new CategoryView(_prefabGuildReceiveInvitation)},
            };
            RefreshGuildInfo(callBack);
        }

        public void Close()
        {
            // Shared degree, emblem and honour resources are unloaded even when no category view
            // is open.
            Data.Master.DegreeMgr.UnloadDegreeResources();
            Data.Master.EmblemMgr.UnloadEmblemResources();
            Data.Master.NtHonourMgr.UnloadResources();
            CategoryView currentView = GetCategoryView(_currentCategory);
            if (currentView == null)
            {
                return;
            }

            // Same two-step close order that ChangeCategory and CategoryView use.
            currentView.ReadyClose();
            currentView.Close();
        }

        public void RefreshGuildInfo(System.Action onOpenFinCallBack = null)
        {
            // After a refresh the screen goes to the default category: CHAT inside a guild,
            // GUILD_SEARCH otherwise.
            UpdateGuildInfo(() =>
            {
                eCATEGORY category;
                if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
                {
                    category = eCATEGORY.CHAT;
                }
                else
                {
                    category = eCATEGORY.GUILD_SEARCH;
                }
                UpdateCategoryMenu(category, onOpenFinCallBack);
            });
        }

        public void UpdateGuildInfo(System.Action callbackOnSuccess)
        {
            GuildInfoTask task = new GuildInfoTask();
            // On success the task's data replaces GuildInfo and the callback runs. On failure only
            // code 99801 shows an error dialog, and the callback is not called for any failure
            // code.
            StartCoroutine(Toolbox.NetworkManager.Connect(task, code =>
            {
                GuildInfo = task.GuildInfoData;
                callbackOnSuccess.Call();
            }, null, code =>
            {
                if (code == 99801)
                {
                    ErrorDialog.Dialog.Create(99801);
                }
            }));
        }

        public void UpdateCategoryMenu(eCATEGORY category, System.Action onOpenFinCallBack = null)
        {
            // The order of this list sets the tab order and the index that the notification badge
            // is attached to.
            var category_list = new List<eCATEGORY>();

            if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
            {
                category_list.Add(eCATEGORY.CHAT);
                category_list.Add(eCATEGORY.GUILD_INFO);
                category_list.Add(eCATEGORY.GUILD_MEMBER);
                // For example, a leader of a guild that requires approval gets CHAT, GUILD_INFO,
                // GUILD_MEMBER, INVITE, APPLY_RECEIVED, which puts the badge at index 4. A plain
                // member gets only the first three tabs.
                if (IsOpenInviteMenu()) 
                {
                    category_list.Add(eCATEGORY.INVITE);
                }
                if (IsOpenApprovalMenu())
                {
                    category_list.Add(eCATEGORY.APPLY_RECEIVED);
                }
            }
            else
            {
                category_list.Add(eCATEGORY.GUILD_SEARCH);
                category_list.Add(eCATEGORY.INVITE_RECEIVED);
                category_list.Add(eCATEGORY.APPLY_OUT);
                category_list.Add(eCATEGORY.GUILD_ID_SEARCH);
            }

            _categoryMenu.Init(category_list, OnSelectCategory);

            if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
            {
                // If APPLY_RECEIVED is absent, IndexOf gives -1. The count is still zeroed in that
                // case, because UpdateApplyNotificationNum uses the same IsOpenApprovalMenu test
                // that decides whether the tab is listed.
                _categoryMenu.SetNotificationPosition(category_list.IndexOf(eCATEGORY.APPLY_RECEIVED));
                UpdateApplyNotificationNum(GuildInfo.JoinRequestCount);
            }
            else
            {
                _categoryMenu.SetNotificationPosition(category_list.IndexOf(eCATEGORY.INVITE_RECEIVED));
                UpdateInvitedNotificationNum(GuildInfo.InvitedCount);
            }

            // A requested category that the current status or role no longer offers, such as
            // INVITE after a player loses the sub-leader role, falls back to the default.
            if (category_list.IndexOf(category) < 0)
            {
                if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
                {
                    category = eCATEGORY.CHAT;
                }
                else
                {
                    category = eCATEGORY.GUILD_SEARCH;
                }
            }

            // When the target is already current, nothing opens and onOpenFinCallBack is never
            // invoked.
            if (category != _currentCategory)
            {
                ChangeCategory(category, onOpenFinCallBack);
                _categoryMenu.SetMenuCursorPosition(category);
            }
        }

        public void UpdateCategoryMenuDefault(System.Action onOpenFinCallBack = null)
        {
            if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
            {
                UpdateCategoryMenu(eCATEGORY.CHAT, onOpenFinCallBack);
            }
            else
            {
                UpdateCategoryMenu(eCATEGORY.GUILD_SEARCH, onOpenFinCallBack);
            }
        }

        public void UpdateApplyNotificationNum(int applyNum)
        {
            // The application badge shows a count only for guild members who can see the approval
            // tab; everyone else gets 0.
            if (GuildInfo.GuildStatus != GuildInfo.eGUILD_STATUS.JOINING)
            {
                _categoryMenu.SetNotificationNum(0);
            }
            else
            {
                if (IsOpenApprovalMenu())
                {
                    _categoryMenu.SetNotificationNum(applyNum);
                }
                else
                {
                    _categoryMenu.SetNotificationNum(0);
                }
            }
        }

        public void UpdateInvitedNotificationNum(int invitedNum)
        {
            // Received invitations are counted only for players outside a guild.
            if (GuildInfo.GuildStatus == GuildInfo.eGUILD_STATUS.JOINING)
            {
                _categoryMenu.SetNotificationNum(0);
            }
            else
            {
                _categoryMenu.SetNotificationNum(invitedNum);
            }
        }

        private void OnSelectCategory(eCATEGORY category)
        {
            // Compared with _currentCategory, so tapping the shown tab does nothing. Tapping a tab
            // that is still opening starts its open again.
            if (_currentCategory == category)
            {
                return;
            }
            ChangeCategory(category);
        }

        private void ChangeCategory(eCATEGORY category, System.Action onOpenFinCallBack = null)
        {
            // Recorded before the asynchronous open so that an earlier open's completion callback
            // can tell it has been superseded.
            _openingCategory = category;
            CategoryView currentView = GetCategoryView(_currentCategory);
            if (currentView != null)
            {
                // The old view is only told to get ready to close. It stays in place until the new
                // view has finished opening, so the screen is never empty meanwhile.
                currentView.ReadyClose();
            }
            CategoryView nextView = GetCategoryView(category);
            nextView.Open(_mainMenu, this, () =>
            {
                // A newer request arrived while this view was opening, so this view is closed
                // again and the newer request handles the swap. The caller's callback still runs.
                if (_openingCategory != category)
                {
                    nextView.ReadyClose();
                    nextView.Close();
                    onOpenFinCallBack.Call();
                    return;
                }
                // Closed only now that the new view is ready. The check keeps a re-opened current
                // category from closing itself.
                CategoryView previousView = GetCategoryView(_currentCategory);
                if (previousView != null && _currentCategory != category)
                {
                    previousView.Close();
                }
                _currentCategory = category;
                CheckFirstGuildTips(category);
                onOpenFinCallBack.Call();
            });
        }

        private CategoryView GetCategoryView(eCATEGORY category)
        {
            if (category == eCATEGORY.NONE)
            {
                return null;
            }

            CategoryView targetView = null;
            // A missing key leaves targetView null.
            _tableCategoryView.TryGetValue(category, out targetView);
            return targetView;
        }


        /// <summary>
        /// Pairs one category prefab with its instance, which is created on first Open and kept
        /// after Close so later opens reuse it.
        /// </summary>
        private class CategoryView
        {
            /// <summary>
            /// Moving the view to x = 2000 keeps it active, so it can load, while keeping it out of
            /// sight.
            /// </summary>
            static readonly Vector3 CATEGORY_VIEW_OUTER_POSITION = new Vector3(2000, 0, 0);

            private GuildCategoryBase view;
            private GuildCategoryBase prefab;

            public CategoryView(GuildCategoryBase _prefab)
            {
                prefab = _prefab;
            }

            public void Open(GameObject rootObj, GuildManager guildManager, System.Action onOpenCallback)
            {
                // Only the first open instantiates the prefab under rootObj and passes it the
                // manager. Later opens reuse the same instance and its state.
                if (view == null)
                {
                    GameObject viewObj = NGUITools.AddChild(rootObj, prefab.gameObject);
                    view = viewObj.GetComponent<GuildCategoryBase>();
                    view.SetGuildManager(guildManager);
                }

                // Moved off screen before activation so a half-built view is never visible. It is
                // pulled to the origin when OpenCategory reports completion.
                PutOutDisplay();
                view.gameObject.SetActive(true);
                view.OpenCategory(() =>
                {
                    PullInDisplay();
                    onOpenCallback.Call();
                });
            }

            public void ReadyClose()
            {
                if (view == null)
                {
                    return;
                }

                view.ReadyCloseCategory();
            }

            public void Close()
            {
                if (view == null)
                {
                    return;
                }
                // Moved off screen, then deactivated. The instance is kept for the next Open.
                PutOutDisplay();
                view.CloseCategory();
                view.gameObject.SetActive(false);
            }

            private void PutOutDisplay()
            {
                if (view == null)
                {
                    return;
                }

                view.transform.localPosition = CATEGORY_VIEW_OUTER_POSITION;
            }

            private void PullInDisplay()
            {
                if (view == null)
                {
                    return;
                }

                view.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// First-time tips appear only for the two default categories, CHAT for members and
        /// GUILD_SEARCH for non-members.
        /// </summary>
        private void CheckFirstGuildTips(eCATEGORY category)
        {
            switch(category)
            {
                case eCATEGORY.CHAT:
                    UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.GuildJoining);
                    break;
                case eCATEGORY.GUILD_SEARCH:
                    UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.GuildNotJoining);
                    break;
            }
        }

        private bool HasAuthorityInviteAndApproval()
        {
            return GuildInfo.OwnRole == GuildMemberInfo.RoleType.LEADER ||
                   GuildInfo.OwnRole == GuildMemberInfo.RoleType.SUB_LEADER;
        }

        private bool IsOpenInviteMenu()
        {
            return HasAuthorityInviteAndApproval();
        }

        private bool IsOpenApprovalMenu()
        {
            // The approval tab needs leader or sub-leader authority plus either an approval join
            // condition or pending requests. For example, a sub-leader whose guild uses another
            // join condition sees it with 2 requests and loses it at 0.
            bool noAutoApproval = GuildInfo.DetailInfo.JoinCondition == GuildDetailInfo.JoinConditionType.APPROVAL;
            return  HasAuthorityInviteAndApproval() && (noAutoApproval || GuildInfo.JoinRequestCount > 0);
        }
    }
}
