/*
 * UI services for network handling: text lookup by code, a loading indicator, navigation to mypage
 * or a reset, a keep-last-request flag, and many error and maintenance popups. Some of the popups
 * take an int result code.
 */
using System;

namespace Cute
{
	public interface INetworkUI
	{
		string GetText(string code);

		/// <summary>
		/// notEditor is optional and is false when the caller leaves it out.
		/// </summary>
		void StartLoading(bool notEditor = false);

		void StopLoading();

		void GoToMypage();

		void SoftwareRest();

		bool IsKeepLastRequest();

		void SetKeepLastRequest(bool flag);

		void OpenRetryAndToTitleErrorPopUp(string title, string message, string code);

		void OpenGoToMypageErrorPopUp(string title, string message, string code);

		void OpenGoToTitleErrorPopUp(string title, string message, string code);

		/// <summary>
		/// callback is optional and is null when the caller leaves it out.
		/// </summary>
		void OpenGotoStoreErrorPopup(Action callback = null);

		void OpenRetryFailErrorPopup();

		void OpenTimeOutErrorPopUp();

		void OpenHttpStatusErrorPopUp();

		void OpenResourceVersionUpPopUp();

		void OpenSessionErrorPopUp();

		/// <summary>
		/// Returns a bool for a result code. OpenCloseOnlyErrorPopUp takes the same int code.
		/// </summary>
		bool isCloseDialogGroupError(int resultCode);

		void OpenCloseOnlyErrorPopUp(int resultCode);

		void OpenStrictServerErrorPopUp(int resultCode);

		void OpenAccountBlockErrorPopUp(int resultCode, string message);

		/// <summary>
		/// endTime is passed as a string, not as a parsed time value.
		/// </summary>
		void OpenAllMaintenancePopUp(int resultCode, string endTime);

		void OpenEachFunctionMaintenancePopUp(int resultCode);

		void OpenOtherServerErrorPopUp(int resultCode);

		void OpenSocialServiceNoResponseErrorPopup();

		void OpenChangeBanshuSessionErrorPopUp();

		void OpenNetworkSolutionAlert();

		void OpenOverseasIpBlockErrorPopUp();
	}
}
