/*
 * One selectable convention button. Initialize picks the button sprite and the deadline text from
 * the convention's status, and a click plays a sound and passes the stored ConventionInfo to
 * OnSelect.
 */
using UnityEngine;

public class ConventionListPlate : MonoBehaviour 
{
	[SerializeField]
	private UIButton _button;
	[SerializeField]
	private UILabel _conventionName;
	[SerializeField]
	private UILabel _deckSetTimeLimit;
	private const string DECK_ENTRY_SPRITE = "btn_decklogin";
	private const string GAME_START_SPRITE  = "btn_competition";
	private ConventionInfo _conventionInfo;
	public System.Action<ConventionInfo> OnSelect{ get; set; }

	private void Start()
	{
		_button.onClick.Add (new EventDelegate (delegate {
			OnClickConvention();
		}));
	}

	public void Initialize(ConventionInfo convention)
	{
		_conventionInfo = convention;
		_conventionName.text = convention.Name;

		// Only GameStart hides the deadline and uses the competition sprite; any other status
		// shows the deck entry limit text with the deck login sprite.
		if (convention.Status == ConventionInfo.ConventionStatus.GameStart)
		{
			_deckSetTimeLimit.gameObject.SetActive(false);
			_button.normalSprite = GAME_START_SPRITE;
		}
		else
		{
			_deckSetTimeLimit.gameObject.SetActive(true);
			_deckSetTimeLimit.text = Wizard.Data.SystemText.Get("Arena_0126", new string[] { convention.DeckEntryLimitText});
			_button.normalSprite = DECK_ENTRY_SPRITE;
		}
	}

	public void FadeOutHide()
	{
		FadeUtility.FadeOutObjectAndNonActive(_button.gameObject);
		// The button component is disabled so the plate stops acting as a button while it fades.
		_button.enabled = false;
	}

	private void OnClickConvention()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		Cute.EventExtension.Call(OnSelect, _conventionInfo);
	}
}
