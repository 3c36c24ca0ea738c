/*
 * Drives the offline race sign-up form, which has two page parts, a phone verification code
 * request with a cooldown, and a final submission. Init picks the layout for the given MainType,
 * wires the button and toggle handlers, and starts a once-per-second refresh of the code button.
 * The next-part button and the two toggles switch between Part1 and Part2 through currentPart and
 * RefreshCurrentPart. A submission is sent only while the race is in the Doing state, and for the
 * MType2 window only after every field passes CheckCanSubmit.
 */
using UnityEngine;
using Cute;
using Zenvalor;
using Wizard;

public class OfflineRaceEntry : MonoBehaviour
{

	public enum MainType
	{
		MType1 = 1,
		MType2 = 2,
	}

	/// <summary>
	/// Cooldown in seconds between verification code requests, measured against
	/// Time.realtimeSinceStartup.
	/// </summary>
	private readonly float IDEN_TIME = 60f;
	private MainType mainType = MainType.MType1;
	private int currentPart = 1;

	public GameObject MainType1;
	public GameObject MainType2;
	public GameObject ScrollPanel;
	public GameObject Part1;
	public GameObject Part2;

	public UIButton btnTips1;
	public UIButton btnTips2;
	public UIButton btnGetIden;
	public UIButton btnNextPart;
	public UIButton btnSubmit;
	public UIToggle togData;
	public UIToggle togIden;
	public UIInput inputName;
	public UIInput inputAdress;
	public UIInput inputPhoneNum;
	public UIInput inputIdenCode;

	public UILabel texIdenCode;
	public UILabel texTime1;
	public UILabel texTime2;
	public System.Action callBack = null;

	private bool isAnimation = false;


	public void Init(MainType mType)
	{
		this.mainType = mType;

		this.MainType1.SetActive(false);
		this.MainType2.SetActive(false);

		if (this.mainType == MainType.MType1)
		{
			this.MainType1.SetActive(true);
		}
		else if (this.mainType == MainType.MType2)
		{
			this.MainType2.SetActive(true);
		}

		texTime1.text = Data.ArenaData.OfflineRaceData.SignUpTime;
		texTime2.text = Data.ArenaData.OfflineRaceData.SignUpTime;

		// Set replaces any earlier click handler on each button, while the toggles below use Add,
		// which appends to their onChange lists.
		EventDelegate.Set(this.btnTips1.onClick, () => { this.onTipsClick(); });
		EventDelegate.Set(this.btnTips2.onClick, () => { this.onTipsClick(); });
		EventDelegate.Set(this.btnGetIden.onClick, () => { this.onGetIdenClick(); });
		EventDelegate.Set(this.btnNextPart.onClick, () => { this.onNextPartClick(); });
		EventDelegate.Set(this.btnSubmit.onClick, () => { this.onSubmitClick(); });

		// The values are set before the toggle handlers are added, so these first changes do not
		// run onTogDataClick or onTogIdenClick.
		togData.value = true;
		togIden.value = false;

		EventDelegate.Add(togData.onChange, () => { this.onTogDataClick(); });
		EventDelegate.Add(togIden.onChange, () => { this.onTogIdenClick(); });

		RefreshIdenText();

		InvokeRepeating("RefreshIdenText", 0f, 1f);
		RefreshCurrentPart();
	}

	public void RefreshIdenText()
	{
		// The button is enabled when the last request is more than IDEN_TIME old or no request was
		// stamped (RemainIdenTime at or below zero). For example, stamped at 100.0 with now at
		// 130.4, 30.4 seconds have passed, so the button stays off and the label shows (int)(60 -
		// 30.4) = 29.
		if ((Time.realtimeSinceStartup - Data.ArenaData.OfflineRaceData.RemainIdenTime) > IDEN_TIME || Data.ArenaData.OfflineRaceData.RemainIdenTime <= 0)
		{
			btnGetIden.isEnabled = true;
			texIdenCode.text = Data.SystemText.Get("Nt_Arena_OfflineRace_032");
		}
		else
		{
			btnGetIden.isEnabled = false;
			texIdenCode.text = Data.SystemText.Get
			("Nt_Arena_OfflineRace_029", new string[] { ((int)(IDEN_TIME - (Time.realtimeSinceStartup - Data.ArenaData.OfflineRaceData.RemainIdenTime))) + "" }
			);

		}
	}

	public bool CheckCanGetIden()
	{
		SystemText Text = Data.SystemText;
		// The phone number must be exactly 11 characters long; otherwise the field is cleared and
		// a message is shown.
		if (this.inputPhoneNum.value.Length != 11)
		{
			this.inputPhoneNum.value = "";
			UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_028"), "");
			return false;
		}

		return true;
	}
	public void Submit(System.Action callBack = null)
	{
		var data = Data.ArenaData.OfflineRaceData;
		switch (data.RaceState)
		{
			case ArenaOfflineRaceData.eOfflineRaceState.ReadyToStart:
				break;
			case ArenaOfflineRaceData.eOfflineRaceState.Doing:
				if (CheckCanSubmit())
				{
					var OfflineRaceData = Data.ArenaData.OfflineRaceData;
					var dialog = transform.gameObject.transform.parent.GetComponent<DialogBase>();
					var Text = Data.SystemText;

					var task = new OfflineSignupTask();
					task.SetParameter(OfflineRaceData.OfflineID, this.inputPhoneNum.value, this.inputIdenCode.value, this.inputName.value, this.inputAdress.value);

					StartCoroutine(Toolbox.NetworkManager.Connect(task,
						resultCode =>
					 {
						 Data.ArenaData.OfflineRaceData.isJoin = true;

						 UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_016"), Text.Get("Nt_Arena_OfflineRace_015"));
						 dialog.Close();
						 if (callBack != null)
						 {
							 callBack(); 
						 }
					 },
						null,
						resultCode =>
						{
							string Msg = Data.ArenaData.OfflineRaceData.SignUpTaskBackMsg;
							// These two result codes replace the server-supplied SignUpTaskBackMsg
							// with fixed localized texts; any other code shows that message
							// unchanged.
							if (resultCode == 99704)
							{
								Msg = Data.SystemText.Get("Nt_Arena_OfflineRace_006");
							}
							else if (resultCode == 99705)
							{
								Msg = Data.SystemText.Get("TelreVan_107");
							}

							UIManager.GetInstance().CreateConfirmationDialog(Msg, "");
						},
						true, false, true // エラーだしゃう
					));


				}
				break;
			case ArenaOfflineRaceData.eOfflineRaceState.Finish:
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Offline_316"), Data.SystemText.Get("ErrorHeader_99705"));
				break;
		}

	}
	public bool CheckCanSubmit()
	{
		// Fields are checked only for the MType2 window; any other window type passes with no
		// checks.
		if (Data.ArenaData.OfflineRaceData.WindowType == MainType.MType2)
		{
			SystemText Text = Data.SystemText;
			if (this.inputPhoneNum.value.Length != 11)
			{
				this.inputPhoneNum.value = "";
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_028"), "");
				return false;
			}

			if (this.inputIdenCode.value == "")
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_030"), "");
				return false;
			}
			if (this.inputName.value == "")
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_038"), "");
				return false;
			}
			if (this.inputAdress.value == "")
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Nt_Arena_OfflineRace_039"), "");
				return false;
			}

		}
		return true;
	}


	private void onTipsClick()
	{
		UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Data.SystemText.Get("Nt_Url_026"), "");
	}

	private void onGetIdenClick()
	{
		// The cooldown test runs first and && stops there, so a click during the cooldown sends
		// nothing and shows no phone-number message.
		if ((Time.realtimeSinceStartup - Data.ArenaData.OfflineRaceData.RemainIdenTime) > IDEN_TIME && CheckCanGetIden())
		{
			string[] param = new string[1];
			var task = new NtPhoneValidCodeTask();
			param[0] = this.inputPhoneNum.value;
			task.SetParameter(param);

			StartCoroutine(Toolbox.NetworkManager.Connect(task,
				resultCode => OnSendValidateCodeSuccess(resultCode),
				null,
				resultCode => OnSendValidateFail(resultCode),
				true, false, true // エラーだしゃう
			));
		}
	}
	void OnSendValidateCodeSuccess(NetworkTask.ResultCode resultCode)
	{
		if (resultCode == 0)
		{
			SystemText Text = Data.SystemText;
			btnGetIden.isEnabled = false;
			// The cooldown starts only when the result code is zero; RefreshIdenText then counts
			// down from this stamp.
			Data.ArenaData.OfflineRaceData.RemainIdenTime = Time.realtimeSinceStartup;
		}
	}

	void OnSendValidateFail(int resultCode)
	{
		SystemText Text = Data.SystemText;

		// The message comes from NtPhoneBindingData for the validate-code case and does not depend
		// on resultCode.
		string msg = NtPhoneBindingData.GetInstance().GetBindingErrorMsg(NtPhoneBindingData.BindingType.ValidateCode);

		UIManager.GetInstance().CreateConfirmationDialog(msg, "");
	}
	private void onTogDataClick()
	{
		// Only a change that turns this toggle on switches parts; a change to off is ignored.
		if (!isAnimation && togData.value)
		{
			currentPart = 1;
			RefreshCurrentPart();
		}
	}
	private void onTogIdenClick()
	{
		if (!isAnimation && togIden.value)
		{
			currentPart = 2;
			RefreshCurrentPart();
		}
	}
	private void onSubmitClick()
	{
		Submit(callBack);
	}
	private void onNextPartClick()
	{
		if (!isAnimation)
		{
			// Alternates the parts: 1 becomes 2 and 2 becomes 1.
			currentPart = (currentPart % 2) + 1;
			RefreshCurrentPart();
			if (currentPart == 1)
			{
				// Turning the matching toggle on fires its onChange handler, which sets the same
				// part again.
				togData.value = true;
			}
			else if (currentPart == 2)
			{
				togIden.value = true;
			}
		}

	}
	private void RefreshCurrentPart()
	{
		Part1.SetActive(false);
		Part2.SetActive(false);
		if (currentPart == 1)
		{
			Part1.SetActive(true);
		}
		else if (currentPart == 2)
		{
			Part2.SetActive(true);
		}
	}
	private void Awake()
	{

	}

}
