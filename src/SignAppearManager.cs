using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

/// <summary>
/// The shop's "new" signs: which sign a place of the menu shows now (one of its period the
/// player has not yet opened), and the signs put away once the player opened their page, kept
/// in the save data.
/// </summary>
public class SignAppearManager
{
	private const string SEEN_KEY_PREFIX = "SIGN_APPEAR_SEEN_";

	private static SignAppearManager _instance;

	private readonly List<SignAppearInfo> _signList = new List<SignAppearInfo>();
	private readonly List<SignAppearInfo> _registeredList = new List<SignAppearInfo>();

	public static SignAppearManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = new SignAppearManager();
			_instance.Load();
		}
		return _instance;
	}

	private void Load()
	{
		string path = Toolbox.ResourcesManager.GetAssetTypePath("zenvalor/" + SignAppearInfo.configName, ResourcesManager.AssetLoadPathType.Master, true);
		TextAsset textAsset = Toolbox.ResourcesManager.LoadObject(path, true, false) as TextAsset;
		if (textAsset == null)
		{
			return;
		}
		foreach (object row in Utility.ConvertCSV(textAsset.ToString(), true))
		{
			string[] columns = (string[])((ArrayList)row).ToArray(typeof(string));
			if (columns.Length >= 3)
			{
				_signList.Add(new SignAppearInfo(columns));
			}
		}
	}

	private static bool IsSeen(string signId)
	{
		return Toolbox.SavedataManager.GetString(SEEN_KEY_PREFIX + signId, "") == "1";
	}

	/// <summary>The sign the place shows now, or null when it shows none.</summary>
	public SignAppearInfo GetShowSign(string positionKey)
	{
		DateTime now = TimeUtil.GetAbsoluteTime().ToUniversalTime();
		return _signList.Find(sign => sign.PositionKey == positionKey && sign.IsInPeriod(now) && !IsSeen(sign.SignId));
	}

	/// <summary>Remembers the shown sign, so putting it away hides its object.</summary>
	public void RegisterSign(SignAppearInfo sign)
	{
		if (!_registeredList.Contains(sign))
		{
			_registeredList.Add(sign);
		}
	}

	/// <summary>The player opened the sign's page: the sign is put away for good.</summary>
	public void RemoveSign(string signId)
	{
		Toolbox.SavedataManager.SetString(SEEN_KEY_PREFIX + signId, "1");
		foreach (SignAppearInfo sign in _registeredList.FindAll(s => s.SignId == signId))
		{
			if (sign.SignObj != null)
			{
				sign.SignObj.SetActive(false);
			}
			_registeredList.Remove(sign);
		}
	}
}
