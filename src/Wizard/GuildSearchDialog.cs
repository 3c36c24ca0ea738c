/*
 * A filter form shown inside a DialogBase by GuildSearch. It edits a guild name and three
 * index-based choices: activity, join condition and member number. Create seeds the values and
 * labels and wires the buttons. Each select button opens a drumroll picker that hides the host
 * dialog, and a changed pick goes through the matching setter, which also updates its label.
 * GuildSearch reads the four properties when its own blue button is pressed.
 */
namespace Wizard
{
    using Cute;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Wizard.Scripts.Network.Data;
    using Wizard.Scripts.Network.Data.TaskData.Guild;

    public class GuildSearchDialog : MonoBehaviour
    {
        [SerializeField]
        private UIInput _inputGuildName;
        [SerializeField]
        private UILabel _labelGuildName;
        [SerializeField]
        private UIButton _btnDeleteGuildName;
        [SerializeField]
        private UILabel _labelActivity;
        [SerializeField]
        private UIButton _btnSelectActivity;
        [SerializeField]
        private UILabel _labelJoinCondition;
        [SerializeField]
        private UIButton _btnSelectJoinCondition;
        [SerializeField]
        private UILabel _labelMemberNum;
        [SerializeField]
        private UIButton _btnSelectMemberNum;
        private DialogBase _dialog;
        /// <summary>
        /// Member-number choices; MemberNumIndex indexes into this list, and entry 0 is the unset
        /// text.
        /// </summary>
        private List<string> _memberNumTextList;

        public void Create(DialogBase dialog, string guildName, int joinCondition, int activityType, int memberNumIndex)
        {
            // Built before SetMemberNum runs below, because that setter indexes this list.
            this._memberNumTextList = new List<string> { Data.SystemText.Get("Guild_Find_List_0024"), Data.SystemText.Get("Guild_Find_List_0005"), Data.SystemText.Get("Guild_Find_List_0006"), Data.SystemText.Get("Guild_Find_List_0007") };
            this._dialog = dialog;
            this.GuildName = guildName;
            this._inputGuildName.value = this.GuildName;
            this._labelGuildName.text = this.GuildName;
            this.SetJoinCondition(joinCondition);
            this.SetActivityType(activityType);
            this.SetMemberNum(memberNumIndex);
            this._btnDeleteGuildName.onClick.Clear();
            this._btnDeleteGuildName.onClick.Add(new EventDelegate(delegate {
                this.OnClickDeleteGuildName();
            }));
            this._btnSelectActivity.onClick.Clear();
            this._btnSelectActivity.onClick.Add(new EventDelegate(delegate {
                this.OnClickSelectActivityType();
            }));
            this._btnSelectJoinCondition.onClick.Clear();
            this._btnSelectJoinCondition.onClick.Add(new EventDelegate(delegate {
                this.OnClickSelectJoinCondition();
            }));
            this._btnSelectMemberNum.onClick.Clear();
            this._btnSelectMemberNum.onClick.Add(new EventDelegate(delegate {
                this.OnClickSelectMemberNum();
            }));
            this._inputGuildName.onChange.Clear();
            this._inputGuildName.onChange.Add(new EventDelegate(delegate {
                this.GuildNameInputOnChange();
            }));
            // The delete button shows only when a name was passed in; GuildNameInputOnChange keeps
            // it in step afterwards.
            this._btnDeleteGuildName.gameObject.SetActive(this.GuildName.Length > 0);
        }

        /// <summary>
        /// Hides the host dialog while the picker is open. The local index follows the drum through
        /// its callback. On decide, onUpdateIndex runs only if the pick differs, so current 2
        /// picked 2 makes no call. Decide and close both reopen the host and deactivate the
        /// picker's back view.
        /// </summary>
        private void CreateDrumrollDialog(string titleLabel, List<string> textList, int currentIndex, Action<int> onUpdateIndex)
        {
            this._dialog.SetDisp(false);
            int index = currentIndex;
            DialogBase dia = DrumrollDialog.Create(textList, currentIndex, i => index = i, null, null, "");
            dia.SetTitleLabel(titleLabel);
            dia.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dia.ClickSe_Btn1 = Se.TYPE.SYS_BTN_DECIDE;
            dia.onPushButton1 = () => {
                Action<int> action = onUpdateIndex;
                if (index != currentIndex)
                {
                    action.Call<int>(index);
                }
                this._dialog.ReOpen(true);
                dia.InactiveBackView();
            };
            dia.onCloseWithoutSelect = () => {
                this._dialog.ReOpen(true);
                dia.InactiveBackView();
            };
        }

        /// <summary>
        /// Keeps GuildName equal to the input text on every change and shows the delete button only
        /// for non-empty text.
        /// </summary>
        private void GuildNameInputOnChange()
        {
            this.GuildName = this._inputGuildName.value;
            if (this._inputGuildName.value.Length == 0)
            {
                this._btnDeleteGuildName.gameObject.SetActive(false);
            }
            else
            {
                this._btnDeleteGuildName.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Clears both the property and the input field, then drops focus from the input.
        /// </summary>
        private void OnClickDeleteGuildName()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            this.GuildName = string.Empty;
            this._inputGuildName.value = string.Empty;
            this._inputGuildName.RemoveFocus();
        }

        private void OnClickSelectActivityType()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Entry 0 is the unset text, followed by the activity texts. SetActivityType casts any
            // positive index to GuildDetailInfo.ActivityType, so entry i is read as activity value
            // i.
            List<string> textList = new List<string> {
                Data.SystemText.Get("Guild_Find_List_0024")
            };
            textList.AddRange(GuildDetailInfo.GetActivityTextList());
            this.CreateDrumrollDialog(Data.SystemText.Get("Guild_Find_List_0002"), textList, this.ActivityType, new Action<int>(this.SetActivityType));
        }

        private void OnClickSelectJoinCondition()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // Offers only unset, FREE and APPROVAL; picks 1 and 2 are cast directly to
            // JoinConditionType by SetJoinCondition.
            List<string> textList = new List<string> {
                Data.SystemText.Get("Guild_Find_List_0024"),
                GuildDetailInfo.GetJoinConditionText(GuildDetailInfo.JoinConditionType.FREE),
                GuildDetailInfo.GetJoinConditionText(GuildDetailInfo.JoinConditionType.APPROVAL)
            };
            this.CreateDrumrollDialog(Data.SystemText.Get("Guild_Find_List_0003"), textList, this.JoinCondition, new Action<int>(this.SetJoinCondition));
        }

        private void OnClickSelectMemberNum()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            this.CreateDrumrollDialog(Data.SystemText.Get("Guild_Find_List_0004"), this._memberNumTextList, this.MemberNumIndex, new Action<int>(this.SetMemberNum));
        }

        private void SetActivityType(int activityType)
        {
            this.ActivityType = activityType;
            // Zero or negative shows the unset text; positive values are shown as the matching
            // activity text.
            string str = (activityType > 0) ? GuildDetailInfo.GetActivityText((GuildDetailInfo.ActivityType) activityType) : Data.SystemText.Get("Guild_Find_List_0024");
            this._labelActivity.text = str;
        }

        private void SetJoinCondition(int joinCondition)
        {
            this.JoinCondition = joinCondition;
            // Same rule as activity: 0 shows the unset text, and a positive value is shown as its
            // join condition text.
            string str = (joinCondition > 0) ? GuildDetailInfo.GetJoinConditionText((GuildDetailInfo.JoinConditionType) joinCondition) : Data.SystemText.Get("Guild_Find_List_0024");
            this._labelJoinCondition.text = str;
        }

        private void SetMemberNum(int memberNumIndex)
        {
            // memberNumIndex must be 0–3, a position in _memberNumTextList, because it indexes
            // that list directly.
            this.MemberNumIndex = memberNumIndex;
            this._labelMemberNum.text = this._memberNumTextList[memberNumIndex];
        }

        /// <summary>
        /// Set only inside this class, through the input handlers and the setters; GuildSearch
        /// reads these four values after the dialog's blue button.
        /// </summary>
        public string GuildName { get; private set; }

        public int JoinCondition { get; private set; }

        public int ActivityType { get; private set; }

        public int MemberNumIndex { get; private set; }
    }
}
