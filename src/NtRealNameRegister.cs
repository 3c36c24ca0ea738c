/*
 * Collects a real name, phone number and ID number, each with a selectable area code, checks them
 * locally and sends them to the server. Start fills the placeholder text, wires the two area
 * buttons and runs updateUI, which waits for the shared area-code table before showing the area
 * names. Each area button opens a picker dialog. Its confirm handler copies the chosen code and
 * name back into the fields and reruns updateUI. SubmitRegist runs checkInput first and sends the
 * request only when it returns an empty string; otherwise it shows that message in a dialog.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Cute;

using System;
using System.Collections;
using System.Collections.Generic;
using Wizard;

	public class NtRealNameRegister : MonoBehaviour {

		public UIInput InputRealName;
		public UIInput InputPhoneNum;
		public UIInput InputID;
		public UILabel TxtPhoneArea;
		public UILabel TxtIDArea;
		public GameObject BtnChangePhoneArea;
		public GameObject BtnChangeIDArea;

		public NtChooseArea AreaChooseObj;

		/// <summary>
		/// Both area codes start at 86, and initUI sets them to 86 again. The name and length rules
		/// in checkInput depend on whether a code equals 86.
		/// </summary>
		public int curPhoneAreaCode = 86;
		public int curIDAreaCode = 86;

		public string curPhoneAreaName;
		public string curIDAreaName;
		
		public GameObject TxtAasTip;

		void Start () 
		{		
			initUI();
			StartCoroutine(updateUI());
		}

		#region Init UI

		private void initUI()
		{
			curPhoneAreaCode = 86;
			curIDAreaCode = 86;
			SystemText lang = Wizard.Data.SystemText;

			InputRealName.defaultText = lang.Get("Nt_RealName_005");
			InputPhoneNum.defaultText = lang.Get("Nt_RealName_007");
			InputID.defaultText = lang.Get("Nt_RealName_009");

			initEventListener();
		}

		private void initEventListener()
		{
			UIEventListener.Get(BtnChangePhoneArea).onClick = onClickPhoneAreaChoose;
			UIEventListener.Get(BtnChangeIDArea).onClick = onClickIDAreaChoose;
		}

		IEnumerator updateUI()
		{
			// The load starts only when the table is empty. A later call that finds entries skips
			// the load and passes the wait at once.
			if(AreaCodeInfo.AreaCodeInfoDic.Count <= 0)
			{
				AreaCodeInfo.StartLoadAreaCode();
			}
			yield return new WaitUntil(()=>{return AreaCodeInfo.AreaCodeInfoDic.Count > 0;});
			
			// When the code is 86, the name is read from the table. Any other code keeps the name
			// the picker stored.
			curPhoneAreaName = curPhoneAreaCode == 86 ? AreaCodeInfo.AreaCodeInfoDic[curPhoneAreaCode].GetName() : curPhoneAreaName;
			curIDAreaName = curPhoneAreaCode == 86 ? AreaCodeInfo.AreaCodeInfoDic[curIDAreaCode].GetName() : curIDAreaName;
			TxtPhoneArea.text = curPhoneAreaName;
			TxtIDArea.text = curIDAreaName;
		}

		#endregion CreatUI

		#region Event

		private void onClickPhoneAreaChoose(GameObject btn)
		{
			openAreaChoose(1);
		}

		private void onClickIDAreaChoose(GameObject btn)
		{
			openAreaChoose(2);
		}

		/// <summary>
		/// An index of 1 targets the phone area and any other value targets the ID area. The same
		/// choice applies in the confirm handler and when seeding the picker with the current code
		/// and name.
		/// </summary>
		private void openAreaChoose(int index)
		{
			SystemText lang = Wizard.Data.SystemText;
			NtChooseArea areaChooseTemp = Instantiate(AreaChooseObj);
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(lang.Get("Nt_RealName_011"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
			dialog.SetObj(areaChooseTemp.gameObject);
			// Runs when the decision button is pressed. The picker's current selection replaces
			// the stored code and name, then updateUI redraws both labels.
			dialog.SetButtonDelegate(delegate
			{ 
				if(index == 1)
				{
					curPhoneAreaCode = areaChooseTemp.curAreaCode;
					curPhoneAreaName = areaChooseTemp.curName;
				}
				else
				{
					curIDAreaCode = areaChooseTemp.curAreaCode;
					curIDAreaName = areaChooseTemp.curName;
				}
				StartCoroutine(updateUI());
			}, null, null, null,null);
			dialog.SetPanelDepth(4200);
			if(index == 1)
			{
				areaChooseTemp.Init(curPhoneAreaCode,curPhoneAreaName,dialog);
			}
			else
			{
				areaChooseTemp.Init(curIDAreaCode,curIDAreaName,dialog);
			}
		}

		#endregion Event

		#region 提交 实名认证

		public void SubmitRegist(Action callback)
		{
			string str = checkInput();
			if(string.IsNullOrEmpty(str))
			{
				RealNameVerifyTask task = new RealNameVerifyTask();
				// The parameter order is name, phone area code, phone number, ID area code, ID
				// number. Codes are sent as decimal text, such as "86".
				task.SetParameter(new string[]{InputRealName.value,curPhoneAreaCode.ToString(),InputPhoneNum.value,curIDAreaCode.ToString(),InputID.value});
                task.SkipAllNetworkChecks(); // 防止跳EULA
				StartCoroutine(Toolbox.NetworkManager.Connect(task,
				delegate (NetworkTask.ResultCode a)
				{
					EventExtension.Call(callback);
				}));
			}
			else
			{
				SystemText lang = Wizard.Data.SystemText;
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
				dialog.SetSize(DialogBase.Size.S);
				dialog.SetTitleLabel(lang.Get("Nt_RealName_003"));
				dialog.SetText(str, false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
				dialog.SetPanelDepth(4200);
			}
		}

		/// <summary>
		/// Checks the name, then the phone, then the ID. It returns the message for the first rule
		/// that fails, or an empty string when all pass, so at most one message is reported.
		/// </summary>
		private string checkInput()
		{
			SystemText lang = Wizard.Data.SystemText;

			string returnStr = string.Empty;
			//姓名
			if(string.IsNullOrEmpty(InputRealName.value))
			{
				returnStr = lang.Get("Nt_RealName_016");
			}
			else if(InputRealName.value.IndexOf(" ") != -1)
			{
				returnStr = lang.Get("Nt_RealName_017");
			}
			else if(Regex.IsMatch(InputRealName.value, @"^(?=.*?[\u4e00-\u9fa5])(?=.*?[a-zA-Z])[\u4e00-\u9fa5a-zA-Z]+$"))
			{
				// Reached when the name is made only of ideographs in U+4E00 to U+9FA5 and Latin
				// letters, with at least one of each. Names with other characters, or with only
				// one of the two scripts, fall through.
				returnStr = lang.Get("Nt_RealName_018");
			}
			//国内姓名不能包含英文
			else if(curIDAreaCode == 86 && Regex.IsMatch(InputRealName.value,"[a-zA-Z]+"))
			{
				// Applies only to ID area 86: any Latin letter fails, and the next branch caps the
				// length at 10 characters. Other ID areas allow Latin letters and up to 30
				// characters.
				returnStr = lang.Get("Nt_RealName_019");
			}
			else if(curIDAreaCode == 86 && InputRealName.value.Length>10)
			{
				returnStr = lang.Get("Nt_RealName_020");
			}
			else if(curIDAreaCode != 86 && InputRealName.value.Length>30)
			{
				returnStr = lang.Get("Nt_RealName_020");
			}
			
			//手机号
			else if(string.IsNullOrEmpty(InputPhoneNum.value))
			{
				returnStr = lang.Get("Nt_RealName_012");
			}
			else if(curPhoneAreaCode == 86 && InputPhoneNum.value.Length != 11)
			{
				// Only area 86 has a length rule, exactly 11 characters. Other areas need only a
				// non-empty value, and no area checks for digits.
				returnStr = lang.Get("Nt_RealName_013");
			}

			//身份证
			else if(string.IsNullOrEmpty(InputID.value))
			{
				returnStr = lang.Get("Nt_RealName_014");
			}
			else if(curIDAreaCode == 86 && !Regex.IsMatch(InputID.value, @"(^\d{18}$)|(^\d{17}(X|x))"))
			{
				// For ID area 86, the value must be exactly 18 digits, or begin with 17 digits
				// followed by X or x. Other areas need only be non-empty.
				returnStr = lang.Get("Nt_RealName_015");
			}

			return returnStr;
		}

		#endregion

		public void ShowAasTip(bool show)
		{
			TxtAasTip.SetActive(show);
		}
	}
