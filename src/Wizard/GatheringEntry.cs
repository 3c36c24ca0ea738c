/*
 * Drives the gathering entry screen, which switches between an ID-input tab and a received-invites
 * tab. InitializeUI must run first because it creates the ID input child that Initialize and
 * SetViewMode use. Initialize then wires the tab buttons, sets the invite badge from the self-info
 * task and opens the ID tab. When the ID input reports a gathering lookup, a separate confirmation
 * object is instantiated and handed that result.
 */
using UnityEngine;


namespace Wizard
{
	/// <summary>
	/// ギャザリング参加画面
	/// </summary>
	public class GatheringEntry : MonoBehaviour
	{
		/// <summary>
		/// The numeric value of each mode is also the index of its tab label in _categoryLabel, so
		/// ID_INPUT is 0 and INVITE is 1.
		/// </summary>
		private enum ViewMode : int
		{
			ID_INPUT = 0,
			INVITE,
		};

		private GatheringIDInput _input = null;
		private GatheringEntryConfirm _entryConfirm = null;
		private GatheringReceiveInviteList _receiveInviteList = null;

		[SerializeField]
		private GameObject _idInputPrefab = null;

		[SerializeField]
		private GameObject _entryConfirmPrefab = null;

		[SerializeField]
		private GameObject _receiveInviteListPrefab = null;

		[SerializeField]
		private UIButton _changeViewIdInputButton = null;

		[SerializeField]
		private UIButton _changeViewInviteButton = null;

		[SerializeField]
		private GameObject _activeTabSprite = null;

		[SerializeField]
		private GameObject _inviteBadge = null;

		[SerializeField]
		private UILabel[] _categoryLabel = null;

		public void InitializeUI()
		{
			_input = NGUITools.AddChild( gameObject, _idInputPrefab ).GetComponent< GatheringIDInput >();
		}

		public void Initialize( GatheringGetSelfInfoTask task )
		{
			_input.OnGetInfo = OnGetEntryGetheringInfo;

			_changeViewIdInputButton.onClick.Add( new EventDelegate( delegate()
			{
				OnClickShowIdInputButton();
			} ) );

			_changeViewInviteButton.onClick.Add( new EventDelegate( delegate()
			{
				OnClickInviteButton();
			} ) );

			_inviteBadge.SetActive( task.HasInvite );
			SetViewMode( ViewMode.ID_INPUT );
		}

		public void ReOpenInvite()
		{
			SetViewMode( ViewMode.INVITE );
		}

		public void UpdateInviteBadge( GatheringGetReceiveInviteTask task )
		{
			_inviteBadge.SetActive( task.InviteList.Count > 0 );
		}

		private void OnGetEntryGetheringInfo( GatheringGetInfoTask task )
		{
			// Instantiated without a parent; StartConfirm hands this object to a dialog through
			// SetObj.
			GameObject gameObject = Instantiate( _entryConfirmPrefab );
			_entryConfirm = gameObject.GetComponent< GatheringEntryConfirm >();
			_entryConfirm.StartConfirm( task );
		}

		private void OnClickShowIdInputButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			SetViewMode( ViewMode.ID_INPUT );
		}

		private void OnClickInviteButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			SetViewMode( ViewMode.INVITE );
		}
		
		private void SetViewMode( ViewMode mode )
		{
			// The existing invite list is destroyed on every mode change, so entering INVITE
			// always builds a fresh list, and ReOpenInvite rebuilds it.
			if( _receiveInviteList != null )
			{
				Destroy( _receiveInviteList.gameObject );
			}

			_input.gameObject.SetActive( mode == ViewMode.ID_INPUT );

			switch( mode )
			{
				case ViewMode.ID_INPUT:
					
					_activeTabSprite.transform.parent = _changeViewIdInputButton.transform;
					break;

				case ViewMode.INVITE:
					
					_activeTabSprite.transform.parent = _changeViewInviteButton.transform;
					
					_receiveInviteList = NGUITools.AddChild( gameObject, _receiveInviteListPrefab ).GetComponent< GatheringReceiveInviteList >();
					_receiveInviteList.Show( this );
					break;
			}

			// Example: for INVITE, the label at index 1 takes the normal color and the label at
			// index 0 is greyed.
			for( int i = 0; i < _categoryLabel.Length; ++i )
			{
				if( i == (int)mode )
				{
					_categoryLabel[i].color = LabelDefine.TEXT_COLOR_NORMAL;
				}
				else
				{
					_categoryLabel[i].color = LabelDefine.TEXT_COLOR_B0B0B0;
				}
			}
			// Reset after reparenting so the active-tab sprite sits at the origin of the selected
			// button.
			_activeTabSprite.transform.localPosition = Vector3.zero;
		}
	}
}
