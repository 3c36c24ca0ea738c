/*
 * Fills one row of the guild member list. The caller picks one of four public setters for the case
 * of own row or another member's row, with or without leader rights. Each calls InitSelf or
 * InitOther, which both run InitCommon to set the texts and textures and to clear earlier button
 * handlers, and then turns buttons on or off and adds handlers. Only SetOtherPlate wires up the
 * report button, storing the member's id and name in fields for ClickReportBtn.
 */
using Cute;
using System;
using UnityEngine;
using Zenvalor;

namespace Wizard
{
	public class GuildMemberListPlate : MonoBehaviour
	{
		// The managers of the master tables, by the names the code uses
		private static EmblemMgr EmblemMgr { get { return Data.Master.EmblemMgr; } }
		private static DegreeMgr DegreeMgr { get { return Data.Master.DegreeMgr; } }

		[SerializeField]
		UILabel _labelRole = null;
		[SerializeField]
		UITexture _textureEmblem = null;
		[SerializeField]
		UITexture _textureCountry = null;
		[SerializeField]
		UITexture _textureRank = null;
		[SerializeField]
		UILabel _labelMemberName = null;
		[SerializeField]
		UITexture _textureDegree = null;
		[SerializeField]
		UIButton _btnManageMember = null;
		[SerializeField]
		UIButton _btnApplyFriend = null;
		[SerializeField]
		GameObject _objectIsFriend = null;
		[SerializeField]
		UILabel _labelIsFriendApply = null;
		[SerializeField]
		UIButton _btnLeave = null;
		[SerializeField]
		UIButton _btnReport = null;
		/// <summary>
		/// Passed to CreateReportDialog along with the report button.
		/// </summary>
		[SerializeField]
		GameObject NtReport = null;

		#region public

		/// <summary>
		/// 自身のプレート作成処理(ギルド長用)
		/// </summary>
		/// <param name="memberInfo">会員情報</param>
		public void SetSelfPlate_OwnLeader(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			// InitSelf has already hidden the manage and friend controls; hiding leave and report
			// too leaves the leader's own row with information only.
			InitSelf(memberInfo);
			_btnLeave.gameObject.SetActive(false);
			_btnReport.gameObject.SetActive(false);
		}

		/// <summary>
		/// 自身のプレート作成処理(一般メンバー用)
		/// </summary>
		/// <param name="memberInfo">会員情報</param>
		/// <param name="onClickLeave">脱退ボタンクリック時に呼ばれるコールバック</param>
		public void SetSelfPlate(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Action onClickLeave)
		{
			InitSelf(memberInfo);
			_btnLeave.gameObject.SetActive(true);
			// Add appends a handler, which is why InitCommon clears the list first.
			_btnLeave.onClick.Add(new EventDelegate(() => {
				onClickLeave.Call();
			}));
			_btnReport.gameObject.SetActive(false);
		}

		/// <summary>
		/// 他人のプレート作成処理(ギルド長用)
		/// </summary>
		public void SetOtherPlate_OwnLeader(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Action<Scripts.Network.Data.TaskData.Guild.GuildMemberInfo> onClickManageMember, Action<Scripts.Network.Data.TaskData.Guild.GuildMemberInfo> onClickApplyFriend)
		{
			// The report button is hidden when a leader views another member.
			InitOther(memberInfo, onClickApplyFriend);
			_btnManageMember.gameObject.SetActive(true);
			_btnManageMember.onClick.Add(new EventDelegate(() => {
				onClickManageMember.Call(memberInfo);
			}));
			_btnReport.gameObject.SetActive(false);
		}

		/// <summary>
		/// 他人のプレート作成処理
		/// </summary>
		public void SetOtherPlate(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Action<Scripts.Network.Data.TaskData.Guild.GuildMemberInfo> onClickApplyFriend)
		{
			InitOther(memberInfo, onClickApplyFriend);
			_btnManageMember.gameObject.SetActive(false);
            // The report handler is assigned, not added, so a later setup replaces the earlier
            // one; InitCommon does not clear it.
            UIEventListener.Get(_btnReport.gameObject).onClick = ClickReportBtn;
            // ClickReportBtn receives only the GameObject, so the target member is kept in fields.
            report_id = memberInfo.UserData.ViewerId;
            report_name = memberInfo.UserData.Name;
            UIManager.GetInstance().InitReportBtn(report_id, _btnReport.gameObject);
			// The report button shows only when the REPORT_FLAG open flag is enabled.
			_btnReport.gameObject.SetActive(OpenFlagMgr.IsEnabled(OpenFlagType.REPORT_FLAG));
		}
		#endregion
		
		#region private
		/// <summary>
		/// 自分用の初期化処理
		/// </summary>
		/// <param name="memberInfo">乗員情報</param>
		void InitSelf(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			InitCommon(memberInfo);
			_btnManageMember.gameObject.SetActive(false);
			_btnApplyFriend.gameObject.SetActive(false);
			_objectIsFriend.gameObject.SetActive(false);
			_labelIsFriendApply.gameObject.SetActive(false);
		}

		/// <summary>
		/// 他人用の初期化処理
		/// </summary>
		/// <param name="memberInfo">乗員情報</param>
		/// <param name="onClickApplyFriend">フレンド申請ボタンクリック時に呼ばれるコールバック</param>
		void InitOther(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo, Action<Scripts.Network.Data.TaskData.Guild.GuildMemberInfo> onClickApplyFriend)
		{
			InitCommon(memberInfo);
			_btnLeave.gameObject.SetActive(false);
			
			_objectIsFriend.gameObject.SetActive(memberInfo.IsFriend);
			_labelIsFriendApply.gameObject.SetActive(memberInfo.IsFriendApply);
			// The apply button shows only when the member is neither a friend nor pending; for
			// example, IsFriendApply true shows the pending label and hides the button. The
			// handler is added even when the button is hidden.
			_btnApplyFriend.gameObject.SetActive(!(memberInfo.IsFriend || memberInfo.IsFriendApply));
			_btnApplyFriend.onClick.Add(new EventDelegate(() => {
				onClickApplyFriend.Call(memberInfo);
			}));
		}
		
		/// <summary>
		/// プレート共通画面初期化処理
		/// </summary>
		/// <param name="memberInfo">乗員情報</param>
		void InitCommon(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			SetText(memberInfo);
			SetTexture(memberInfo.UserData);
			
			// ボタンのイベントをクリア
			_btnManageMember.onClick.Clear();
			_btnApplyFriend.onClick.Clear();
			_btnLeave.onClick.Clear();
		}
		
		/// <summary>
		/// テキスト表示の設定
		/// </summary>
		/// <param name="memberInfo">乗員情報</param>
		void SetText(Scripts.Network.Data.TaskData.Guild.GuildMemberInfo memberInfo)
		{
			_labelRole.text = memberInfo.GetRoleText();
			_labelMemberName.text = memberInfo.UserData.Name;
		}
		
		void SetTexture(GuildUserInfo userInfo)
		{
			// エンブレム読み込み処理
			EmblemMgr.SetEmblemTextureOrMaterial(_textureEmblem, userInfo.EmblemId, PlayerStaticData.EmblemTexSize.S);
			
			// ランクテクスチャ読み込み
			_textureRank.mainTexture = userInfo.GetUserRankTexture();
			
			// 栄誉テクスチャ読み込み処理
			DegreeMgr.SetDegreeTextureOrMaterial(_textureDegree , userInfo.DegreeId, PlayerStaticData.DegreeTexSize.S);
			
			// 国旗テクスチャ読み込み
			_textureCountry.mainTexture = userInfo.GetUserCountryTexture();
		}

		/// <summary>
		/// Set only by SetOtherPlate and read by ClickReportBtn.
		/// </summary>
		int report_id;
		string report_name;

		/// <summary>
		/// 通報ボタンを押した時に呼ばれる処理
		/// </summary>
		void ClickReportBtn (GameObject go)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

			UIManager.GetInstance().CreateReportDialog (report_id, NtReport, _btnReport.gameObject, report_name);
		}
		#endregion
	}
}
