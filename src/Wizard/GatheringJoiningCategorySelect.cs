/*
 * Drives the category tab bar of a joined gathering: each tab button plays the decide sound, moves
 * the shared cursor under itself, then recolours the labels and raises OnSelect with its category.
 * OnReceiveSelfInfo shows or hides the invite and ranking tabs from the gathering's state and the
 * viewer's role. It then re-lays the grid, re-anchors the bottom sprite and records whether the
 * ranking tab should report TOURNAMENT instead of RANKING.
 */
using System;

using UnityEngine;

namespace Wizard
{
	public class GatheringJoiningCategorySelect : MonoBehaviour
	{
		[SerializeField] private UIButton _chatButton;

		[SerializeField] private UIButton _infoButton;

		[SerializeField] private UIButton _memberListButton;

		[SerializeField] private UIButton _inviteButton;

		[SerializeField] private UIButton _rankingButton;

		[SerializeField] private GameObject _selectCursor;

		[SerializeField] private UISprite _bottomSprite;

		[SerializeField] private GameObject _bgSpriteInvite;

		[SerializeField] private GameObject _bgSpriteMemberList;

		[SerializeField] private GameObject _bgSpriteRanking;

		/// <summary>
		/// Indexed by the integer value of Category, so the label order must follow the enum from
		/// CHAT at 0 to RANKING at 4; TOURNAMENT has no label of its own.
		/// </summary>
		[SerializeField] private UILabel[] _categoryLabel;

		[SerializeField] private UIGrid _grid;

		public Action<Category> OnSelect;

		/// <summary>
		/// Set only by OnReceiveSelfInfo and only when the info carries a rule; until then it stays
		/// false and the ranking tab reports RANKING.
		/// </summary>
		private bool _isTournament;

		public enum Category
		{
			CHAT,
			INFO,
			MEMBER_LIST,
			INVITE,
			RANKING,
			TOURNAMENT
		}

		/// <summary>
		/// Chat is the initial selection: its label is coloured and the cursor placed on it, but
		/// OnSelect is not raised here.
		/// </summary>
		private void Start()
		{
			_categoryLabel[(int)Category.CHAT].color = LabelDefine.TEXT_COLOR_NORMAL;

			SetCursor(_chatButton);

			this._chatButton.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SetCursor(_chatButton);

				OnSelectCategory(Category.CHAT);
			}));

			this._infoButton.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SetCursor(_infoButton);

				OnSelectCategory(Category.INFO);
			}));

			this._memberListButton.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SetCursor(_memberListButton);

				OnSelectCategory(Category.MEMBER_LIST);
			}));

			this._inviteButton.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SetCursor(_inviteButton);

				OnSelectCategory(Category.INVITE);
			}));

			this._rankingButton.onClick.Add(new EventDelegate(() =>
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				SetCursor(_rankingButton);

				Category category = _isTournament ? Category.TOURNAMENT : Category.RANKING;
				OnSelectCategory(category);
			}));
		}

		private void OnSelectCategory(Category category)
		{
			// TOURNAMENT shares the ranking tab's label, so it maps to RANKING's index 4; every
			// other label is greyed.
			var labelIndex = (int)(category != Category.TOURNAMENT ? category : Category.RANKING);
			for (int i = 0; i < _categoryLabel.Length; ++i)
			{
				if (i == labelIndex)
				{
					_categoryLabel[i].color = LabelDefine.TEXT_COLOR_NORMAL;
				}
				else
				{
					_categoryLabel[i].color = LabelDefine.TEXT_COLOR_B0B0B0;
				}
			}

			this.OnSelect?.Invoke(category);
		}

		private void SetCursor(UIButton parent)
		{
			// Reparenting and zeroing the local position puts the cursor exactly at the chosen
			// button's origin.
			_selectCursor.transform.parent = parent.transform;
			_selectCursor.transform.localPosition = Vector3.zero;
		}

		public void OnReceiveSelfInfo(GatheringInfo info)
		{
			// Before the battle only the owner gets the invite tab and nobody gets ranking;
			// afterwards invite is hidden and ranking is shown for every role.
			if (info.State == GatheringInfo.eState.BEFORE_BATTLE)
			{
				_inviteButton.gameObject.SetActive(info.Role == GatheringRule.eRole.OWNER);
				_rankingButton.gameObject.SetActive(false);
			}
			else
			{
				_inviteButton.gameObject.SetActive(false);
				_rankingButton.gameObject.SetActive(true);
			}

			// Repositioning after the visibility changes closes the gaps left by hidden buttons.
			_grid.Reposition();

			GameObject bgObj = null;
			// The bottom sprite anchors to the background of the last visible tab: invite for an
			// owner before battle, member list for anyone else before battle, and ranking once the
			// state is no longer BEFORE_BATTLE.
			if (info.Role == GatheringRule.eRole.OWNER)
			{
				bgObj = info.State == GatheringInfo.eState.BEFORE_BATTLE ? _bgSpriteInvite : _bgSpriteRanking;
			}
			else
			{
				bgObj = info.State == GatheringInfo.eState.BEFORE_BATTLE ? _bgSpriteMemberList : _bgSpriteRanking;
			}

			_bottomSprite.topAnchor.target = bgObj.transform;
			_bottomSprite.bottomAnchor.target = bgObj.transform;
			_bottomSprite.ResetAnchors();
			_bottomSprite.UpdateAnchors();

			if (info.Rule != null)
			{
				_isTournament = info.Rule.Type == GatheringRule.eType.TOURNAMENT;
			}
		}
	}
}
