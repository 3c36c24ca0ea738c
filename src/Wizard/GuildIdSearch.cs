/*
 * Lets the player look up a guild by a nine-digit ID and begin joining it. OpenCategory clears the
 * input, wires the change and search handlers and greys the search button until the text passes
 * the digit check. A search sends a guild info request, and on success a join dialog opens whose
 * texts depend on the guild's join condition, or a close-only notice appears for invite-only
 * guilds.
 */
using UnityEngine;
using Cute;
using Wizard.Scripts.Network.Data.TaskData.Guild;
using System;

namespace Wizard
{
    public class GuildIdSearch : GuildCategoryBase
    {
        /// <summary>
        /// Digit count given to UIUtil.IsValidIdDigits when deciding whether the search button
        /// stays greyed.
        /// </summary>
        private const int GUILD_ID_LENGTH = 9;

        public override void OpenCategory(Action onOpenFinCallBack)
        {
            InitInput();
            InitButton();
            onOpenFinCallBack.Call();
        }

        [SerializeField]
        private UIInput _inputId;

        [SerializeField]
        private UIButton _btnIdSearch;

        [SerializeField]
        private GameObject _joinGuildDialogPrefab;

        /// <summary>
        /// Nothing to prepare; CloseCategory just destroys this object.
        /// </summary>
        public override void ReadyCloseCategory() { }

        public override void CloseCategory()
        {
            Destroy(gameObject);
        }

        private void InitInput()
        {
            ResetInput();
            _inputId.onChange.Clear();
            _inputId.onChange.Add(new EventDelegate(() =>
            {
                OnChangeIdSearchInput();
            }));
        }

        private void InitButton()
        {
            _btnIdSearch.onClick.Clear();
            _btnIdSearch.onClick.Add(new EventDelegate(() =>
            {
                ClickIdSearchBtn();
            }));
            UIManager.SetObjectToGrey(_btnIdSearch.gameObject, true);
        }

        private void ClickIdSearchBtn()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // int.Parse throws on text that is not a number; the button is greyed until the input
            // passes the nine-digit check.
            int id = int.Parse(_inputId.value);
            GuildOthersInfoTask task = new GuildOthersInfoTask();
            task.SetParameter(id);
            // The success callback reads the guild info the request stored on the task.
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (code)=> SuccessOthersInfoTask(task.GuildInfo)));
        }

        private void ResetInput()
        {
            _inputId.value = string.Empty;
        }

        private void OnChangeIdSearchInput()
        {
            UIManager.SetObjectToGrey(_btnIdSearch.gameObject, !UIUtil.IsValidIdDigits(_inputId.value, GUILD_ID_LENGTH));
        }

        /// <summary>
        /// FREE and APPROVAL open the same join dialog prefab as a child of this object and differ
        /// only in their three system texts; when that dialog finishes, the guild manager refreshes
        /// its guild info. A join condition not listed here does nothing.
        /// </summary>
        private void SuccessOthersInfoTask(GuildDetailInfo guildInfo)
        {
            SystemText st = Wizard.Data.SystemText;
            switch (guildInfo.JoinCondition)
            {
                case GuildDetailInfo.JoinConditionType.FREE:
                    GameObject freeInstance = NGUITools.AddChild(gameObject, _joinGuildDialogPrefab);
                    freeInstance.GetComponent<GuildJoinDialog>()
                        .Create(guildInfo, false, st.Get("Guild_Find_List_0017"), st.Get("Guild_Find_List_0018", guildInfo.GuildName), st.Get("Guild_Find_List_0019"), () => _guildManager.RefreshGuildInfo());
                    return;

                case GuildDetailInfo.JoinConditionType.APPROVAL:
                    GameObject approvalInstance = NGUITools.AddChild(gameObject, _joinGuildDialogPrefab);
                    approvalInstance.GetComponent<GuildJoinDialog>()
                        .Create(guildInfo, false, st.Get("Guild_Find_List_0020"), st.Get("Guild_Find_List_0021", guildInfo.GuildName), st.Get("Guild_Find_List_0022"), () => _guildManager.RefreshGuildInfo());
                    return;

                case GuildDetailInfo.JoinConditionType.ONLY_INVITE:
                    ShowNotJoinGuildDialog();
                    return;
            }
        }

        /// <summary>
        /// Small close-only notice; no request is sent.
        /// </summary>
        private void ShowNotJoinGuildDialog()
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Wizard.Data.SystemText.Get("Guild_Find_List_0017"));
            dialog.SetText(Wizard.Data.SystemText.Get("Guild_Find_List_0023"));
            dialog.SetSize(DialogBase.Size.S);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
        }
    }
}
