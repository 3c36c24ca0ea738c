/*
 * A lazily created singleton component that fetches a token through a network task and opens a web
 * page in the external browser. Every open request first checks whether the stored token JSON is
 * empty or expired, or whether a refresh is forced. If so, it records the target, sets needOpenUrl
 * and fetches, and the token callback later opens that target. While the status is Opening,
 * further opens are dropped until a close callback or two seconds of Update time return it to
 * Idle.
 */
using Cute;
using static Cute.Toolbox;
using LitJson;
using BrivoRix.Unity3d;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Wizard;

public class GMSDK : MonoBehaviour
{
	public enum GMStatus
	{
		None,
		Opening,
		Idle
	}

	private static GMSDK mInstance;

	/// <summary>
	/// Target URL saved while a token is being fetched; the token callback opens it and then clears
	/// it.
	/// </summary>
	private string processUrl = string.Empty;

	private const string ParamUID = "game_uid";

	private const string ParamOS = "os";

	private const string ParamPlatform = "platform";

	private const string OSiOS = "ios";

	private const string OSAndroid = "android";

	private const string PlatformIOS = "ios";

	private const string PlatformAndroid = "android";

	private const string PlatformOther = "other";

	public Action<string> OnTokenUpdate;

	private string mTokenJson = string.Empty;

	private string token = string.Empty;

	private string refer = string.Empty;

	private string mUid = string.Empty;

	/// <summary>
	/// Set when an open request waits on a token fetch; only a successful callback clears it.
	/// </summary>
	private bool needOpenUrl;

	private GMStatus _currentStatus;

	/// <summary>
	/// Query pieces kept for a pending parameter open and appended by GetUrlByOperateParam.
	/// </summary>
	private string[] operateParam;

	/// <summary>
	/// Unix time read from the token JSON; zero or below counts as expired.
	/// </summary>
	private int expireTime;

	private const float RESUME_TIME = 2f;

	private float resumeInterval;

	public string ServerMessage = "";

	public static GMSDK instance
	{
		get
		{
			// Finds or creates the _GMSDK object, keeps it across scene loads and gets or adds
			// this component on it.
			if (mInstance == null)
			{
				GameObject gameObject = GameObject.Find("_GMSDK");
				if (gameObject == null)
				{
					gameObject = new GameObject("_GMSDK");
				}
				UnityEngine.Object.DontDestroyOnLoad(gameObject);
				mInstance = MonoUtils.CheckComponent<GMSDK>(gameObject);
			}
			return mInstance;
		}
	}

	private GMStatus currentStatus
	{
		get
		{
			return _currentStatus;
		}
		set
		{
			_currentStatus = value;
		}
	}

	public string TokenJson
	{
		get
		{
			return mTokenJson;
		}
		set
		{
			// Listeners run only when the value really changes to something non-empty, so clearing
			// the token never notifies them.
			if (mTokenJson != value)
			{
				mTokenJson = value;
				if (!string.IsNullOrEmpty(value) && OnTokenUpdate != null)
				{
					OnTokenUpdate(mTokenJson);
				}
			}
		}
	}

	public void GetToken()
	{
		// Reads the property whose name is the value of the UIN property.
		string propStr = SdkU3d.getPropStr(SdkU3d.getPropStr("UIN"));
		mUid = propStr;
		GMSDKTask t = new GMSDKTask();
		StartCoroutine(Toolbox.NetworkManager.Connect(t, delegate
		{
			// The data.token string is handed on as the JSON that OnTokenGetCallback parses for
			// code, refer and expireTime.
			string tk = t.ResponseData["data"]["token"].ToString();
			token = tk;
			OnTokenGetCallback(tk);
		}, delegate(NetworkTask.ResultCode resultCode)
		{
			Debug.LogError("获取GMSDK Token失败 resultCode:" + resultCode);
		}));
	}

	public bool isOverExpireTime()
	{
		bool result = false;
		if (expireTime > 0)
		{
			DateTime d = TimeUtil.FromUnixTime(expireTime);
			// Expired only when now is strictly later than the stored time; equal times still
			// count as valid.
			result = ((DateTime.Compare(PlayerStaticData.UserTime.GetNowTime(), d) > 0) ? true : false);
		}
		else
		{
			result = true;
		}
		return result;
	}

	public void OnTokenGetCallback(string json)
	{
		// Stored before parsing, so OnTokenUpdate fires even for a reply that later fails or
		// carries another code.
		TokenJson = json;
		try
		{
			JsonData jsonData = JsonMapper.ToObject(json);
			string text = jsonData["code"].ToString();
			if (jsonData.Keys.Contains("refer"))
			{
				refer = jsonData["refer"].ToString();
			}
			if (jsonData.Keys.Contains("expireTime"))
			{
				expireTime = jsonData["expireTime"].ToInt();
			}
			if (text == 200.ToString())
			{
				SetSDKToken();
				ListenNtPageClose();
				// Pending targets are tried in order: the saved URL, then operateParam, then the
				// refer link from this reply.
				if (needOpenUrl)
				{
					needOpenUrl = false;
					if (!string.IsNullOrEmpty(processUrl))
					{
						handlUrl(processUrl);
						processUrl = string.Empty;
					}
					else if (operateParam != null)
					{
						string urlByOperateParam = GetUrlByOperateParam();
						handlUrl(urlByOperateParam);
						operateParam = null;
					}
					else
					{
						handlUrl(refer);
					}
				}
			}
			else
			{
				TokenJson = string.Empty;
			}
		}
		catch (Exception)
		{
			// A parse error drops only the saved URL; needOpenUrl stays set until a later
			// successful reply.
			processUrl = string.Empty;
		}
	}

	public void Reset()
	{
		processUrl = string.Empty;
		TokenJson = string.Empty;
		needOpenUrl = false;
		expireTime = 0;
	}

	public void ReceiveServerMessage(string message)
	{
		ServerMessage = message;
	}

	private void handlUrl(string referURL)
	{
		// Requests are dropped while a page is Opening.
		if (!CheckIsOpening())
		{
			// Unless the saved flag is 1, the finish task is sent before each open.
			if (Toolbox.SavedataManager.GetInt("GMSDKFinishTask") != 1)
			{
				StartCoroutine(Toolbox.NetworkManager.Connect(new GMSDKFinishTask()));
			}
			Application.OpenURL(referURL);
			currentStatus = GMStatus.Opening;
		}
	}

	public void OpenGMPage(bool forceRefreshToken = false)
	{
		if ((string.IsNullOrEmpty(TokenJson) || isOverExpireTime()) || forceRefreshToken)
		{
			needOpenUrl = true;
			GetToken();
		}
		else
		{
			if (Toolbox.SavedataManager.GetInt("GMSDKFinishTask") != 1)
			{
				StartCoroutine(Toolbox.NetworkManager.Connect(new GMSDKFinishTask()));
			}
			if (!CheckIsOpening())
			{
				if (mTokenJson != string.Empty)
				{
					// The token is non-empty in this branch, so refer is read from the stored JSON
					// and passed to the URL overload.
					string referURL = JsonMapper.ToObject(mTokenJson)["refer"].ToString();
					OpenGMPage(referURL, forceRefreshToken);
				}
				// Set even when the overload opened nothing because refer was empty.
				currentStatus = GMStatus.Opening;
			}
		}
	}

	public void OpenGMPage(string referURL, bool forceRefreshToken = false)
	{
		if (!string.IsNullOrEmpty(referURL))
		{
			if (Toolbox.SavedataManager.GetInt("GMSDKFinishTask") != 1)
			{
				StartCoroutine(Toolbox.NetworkManager.Connect(new GMSDKFinishTask()));
			}
			if ((string.IsNullOrEmpty(TokenJson) || isOverExpireTime()) || forceRefreshToken)
			{
				processUrl = referURL;
				needOpenUrl = true;
				GetToken();
			}
			else
			{
				handlUrl(referURL);
			}
		}
	}

	public void OpenGMPageByParam(string[] param, bool forceRefreshToken = false)
	{
		if (param == null || param.Length == 0)
		{
			return;
		}
		if (Toolbox.SavedataManager.GetInt("GMSDKFinishTask") != 1)
		{
			StartCoroutine(Toolbox.NetworkManager.Connect(new GMSDKFinishTask()));
		}
		// Stored before the token check so the callback can build the URL after the fetch.
		operateParam = param;
		if ((string.IsNullOrEmpty(TokenJson) || isOverExpireTime()) || forceRefreshToken)
		{
			needOpenUrl = true;
			GetToken();
			return;
		}
		string urlByOperateParam = GetUrlByOperateParam();
		operateParam = null;
		handlUrl(urlByOperateParam);
	}

	private string GetUrlByOperateParam()
	{
		// Returns empty unless refer, token and parameters are all set.
		if (string.IsNullOrEmpty(refer) || string.IsNullOrEmpty(token) || operateParam == null)
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(refer);
		stringBuilder.Append("&");
		stringBuilder.Append("q=");
		// Pieces are appended with no separator: refer R and pieces a, b give R&q=ab.
		string[] suffixArray = operateParam;
		foreach (string value in suffixArray)
		{
			stringBuilder.Append(value);
		}
		return stringBuilder.ToString();
	}

	public void SetShowFloatWindowWhenInit(bool result)
	{
	}

	public void ListenNtPageClose()
	{
	}

	public void SetFloatButtonVisibleIOS(bool status)
	{
	}

	public void SetSDKToken()
	{
		// Fetches a token only when none is stored; with a token present it does nothing.
		if (string.IsNullOrEmpty(mTokenJson))
		{
			GetToken();
			return;
		}
	}

	public void InitSDK()
	{
	}

	public void CreateFloatWindow(bool show)
	{
	}

	private void OnNtPageClose(string msg)
	{
		// Close callbacks return the status to Idle without resetting resumeInterval.
		currentStatus = GMStatus.Idle;
	}

	private void OnGMWebViewWillClose()
	{
		currentStatus = GMStatus.Idle;
	}

	private void OnGMWebViewBack()
	{
	}

	private void OnInvalidToken()
	{
		// Refetches without setting needOpenUrl, so no page opens when the new token arrives.
		TokenJson = string.Empty;
		GetToken();
	}

	private void OnInvalidTokenAndroid(string message)
	{
		OnInvalidToken();
	}

	private void Update()
	{
		if (currentStatus == GMStatus.Opening)
		{
			resumeInterval += Time.deltaTime;
			// After two seconds in Opening, the status falls back to Idle so opens are accepted
			// again.
			if (resumeInterval > 2f)
			{
				currentStatus = GMStatus.Idle;
				resumeInterval = 0f;
			}
		}
	}

	private bool CheckIsOpening()
	{
		return currentStatus == GMStatus.Opening;
	}
}
