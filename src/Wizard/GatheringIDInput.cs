/*
 * Looks up a gathering by the ID the user types and passes the lookup task to OnGetInfo when the
 * request completes. The search button stays greyed unless the input passes
 * UIUtil.IsValidIdDigits.
 */
using UnityEngine;

using Wizard;

namespace Wizard
{
	/// <summary>
	/// ギャザリングのID入力
	/// </summary>
	public class GatheringIDInput : MonoBehaviour
	{
		public System.Action< GatheringGetInfoTask > OnGetInfo
		{
			get;
			set;
		}

		[SerializeField]
		private UIButton _searchButton = null;

		[SerializeField]
		private UIInputWizard _idInput = null;

		private void Start()
		{
			_searchButton.onClick.Add( new EventDelegate( delegate()
			{
				OnClickSearchButton();
			} ) );

			_idInput.onChange.Add( new EventDelegate( delegate()
			{
				OnChangeInputId();
			} ) );

			// Greyed from the start; OnChangeInputId updates this state on every edit of the
			// field.
			UIManager.SetObjectToGrey( _searchButton.gameObject , true );
		}
		
		private void OnChangeInputId()
		{
			UIManager.SetObjectToGrey( _searchButton.gameObject , !UIUtil.IsValidIdDigits( _idInput.value ) );
		}

		private void OnClickSearchButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

			GatheringGetInfoTask task = new GatheringGetInfoTask();
			task.SetParameter( _idInput.value );

			StartCoroutine(
				Cute.Toolbox.NetworkManager.Connect(
					task
					,delegate( Cute.NetworkTask.ResultCode code )
					{
						OnSuccessGetGatheringInfo( task );
					}
				)
			);
		}

		private void OnSuccessGetGatheringInfo( GatheringGetInfoTask task )
		{
			// Invoked directly, so OnGetInfo must be assigned before a search completes;
			// GatheringEntry sets it in Initialize.
			OnGetInfo( task );
		}
	}
}
