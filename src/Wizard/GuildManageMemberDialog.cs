/*
 * Fills a guild member dialog with one member's profile and wires its action buttons.
 * SetMemberInfo draws the emblem, rank, degree, country, name and role, and stores the member's
 * viewer id and name for reporting. The caller supplies the remove, appoint-leader and
 * appoint-sub-leader actions through the Set…Button methods. A report click plays a sound, clears
 * open dialogs and opens a report dialog for the stored member.
 */
using Cute;
using UnityEngine;

namespace Wizard
{
    public class GuildManageMemberDialog : MonoBehaviour
    {
        [SerializeField] private UITexture _textureEmblem;
        [SerializeField] private UITexture _textureCountry;
        [SerializeField] private UITexture _textureRank;
        [SerializeField] private UITexture _textureDegree;
        [SerializeField] private UILabel _labelName;
        [SerializeField] private UILabel _labelRole;
        [SerializeField] private UIButton _btnRemoveMember;
        [SerializeField] private UILabel _labelSubleaderNum;
        [SerializeField] private UIButton _btnAppointLeader;
        [SerializeField] private UIButton _btnAppointSubLeader;
        [SerializeField] private UILabel _labelAppointSubLeaderBtn;
        [SerializeField] private UIButton ReportButton;
        [SerializeField] private GameObject NtReport;

        /// <summary>
        /// Set by SetMemberInfo and read by ClickReportBtn, so a report click before SetMemberInfo
        /// would use the default 0 and null.
        /// </summary>
        private int report_id;
        private string report_name;

        public void SetMemberInfo(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
        {
            // Assigning the handler replaces any earlier one, so calling SetMemberInfo again for
            // another member does not stack report handlers.
            UIEventListener.Get(ReportButton.gameObject).onClick = ClickReportBtn;
            report_id = memberInfo.UserData.ViewerId;
            report_name = memberInfo.UserData.Name;

            UIManager.GetInstance().InitReportBtn(report_id, ReportButton.gameObject);
            UIManager.GetInstance().AttachAtlas(gameObject, true);
            // Runs after InitReportBtn, so the open flag has the final say on whether the report
            // button is visible.
            ReportButton.gameObject.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.REPORT_FLAG));
            SetUserData(memberInfo.UserData);
            SetMemberRole(memberInfo);
        }

        public void SetSubleaderNum(int num, int maxNum)
        {
            // Both counts go into the "Guild_0005" system text as arguments, for example 2 and 5
            // for two of five sub-leader slots.
            _labelSubleaderNum.text = Data.SystemText.Get("Guild_0005", num.ToString(), maxNum.ToString());
        }

        public void SetRemoveButton(System.Action onClickRemove)
        {
            // Clearing first keeps only the most recent action, so reusing the dialog for another
            // member never fires a stale callback.
            _btnRemoveMember.onClick.Clear();
            _btnRemoveMember.onClick.Add(new EventDelegate(() => { onClickRemove.Call(); }));
        }

        public void SetAppointLeaderButton(System.Action onClickAppointLeader)
        {
            _btnAppointLeader.onClick.Clear();
            _btnAppointLeader.onClick.Add(new EventDelegate(() => { onClickAppointLeader.Call(); }));
        }

        public void SetAppointSubLeaderButton(string labelText, bool isDisable, System.Action onClickAppointSubLeader)
        {
            _labelAppointSubLeaderBtn.text = labelText;
            // The button is greyed when isDisable is true, but the handler below is still rebound
            // either way.
            UIManager.SetObjectToGrey(_btnAppointSubLeader.gameObject, isDisable);
            _btnAppointSubLeader.onClick.Clear();
            _btnAppointSubLeader.onClick.Add(new EventDelegate(() => { onClickAppointSubLeader.Call(); }));
        }

        private void SetUserData(GuildUserInfo userData)
        {
            Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, userData.EmblemId, PlayerStaticData.EmblemTexSize.S);
            _textureRank.mainTexture = userData.GetUserRankTexture();
            Data.Master.DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree, userData.DegreeId, PlayerStaticData.DegreeTexSize.S);
            _textureCountry.mainTexture = userData.GetUserCountryTexture();
            _labelName.text = userData.Name;
        }

        private void SetMemberRole(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
        {
            _labelRole.text = memberInfo.GetRoleText();
        }

        private void ClickReportBtn(GameObject go)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe (Se.TYPE.SYS_BTN_DECIDE);
            // Other dialogs are cleared before the report dialog is created.
            UIManager.GetInstance().dialogAllClear();
            UIManager.GetInstance().CreateReportDialog(report_id, NtReport, ReportButton.gameObject, report_name);
        }
    }
}
