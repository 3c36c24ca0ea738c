/*
 * Defines per-font layout adjustments for each localize target: a font path plus anchor, icon,
 * line-space and size offsets, grouped under a font name. GetLocalizeParameter picks the entry
 * whose comma-separated target list contains the requested target, ignoring case, and otherwise
 * falls back to the first entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MELVEFEN.Main{
//ローカライズパラメーター
[System.Serializable]
public class FlFontLocalizeParameter{
	public string _localizeTarget;
	public string _fontPath;
	public float _upperAnchorOffset;
	public float _middleAnchorOffset;
	public float _lowerAnchorOffset;
	public Vector2 _iconOffset;
	public float _lineSpaceOffset;
	public int _sizeOffset;

	public string LocalizeTarget
	{
		get
		{
			return _localizeTarget;
		}

	}
	public string FontPath
	{
		get
		{
			return _fontPath;
		}
	}
	public float UpperAnchorOffset
	{
		get
		{
			return _upperAnchorOffset;
		}
	}
	public float MiddleAnchorOffset
	{
		get
		{
			return _middleAnchorOffset;
		}
	}
	public float LowerAnchorOffset
	{
		get
		{
			return _lowerAnchorOffset;
		}
	}
	public Vector2 IconOffset
	{
		get
		{
			return _iconOffset;
		}
	}
	public float LineSpaceOffset
	{
		get
		{
			return _lineSpaceOffset;
		}
	}
	public int SizeOffset
	{
		get
		{
			return _sizeOffset;
		}
	}

}


//フォント名に対する、ローカライズパラメータのリストセット
[System.Serializable]
public class FlFontParameter{
	public string _fontName;
	public List<FlFontLocalizeParameter> _localizeParameterList;

	public string FontName
	{
		get
		{
			return _fontName;
		}
	}
	public List<FlFontLocalizeParameter> LocalizeParameterList
	{
		get
		{
			return _localizeParameterList;
		}
	}


	/// <summary>
	/// Returns null only when the list is null or empty; otherwise localizeTarget must be non-null,
	/// since ToLower is called on it.
	/// </summary>
	public FlFontLocalizeParameter GetLocalizeParameter(string localizeTarget)
	{
		if (_localizeParameterList == null)
		{
			return null;
		}
		if (_localizeParameterList.Count == 0)
		{
			return null;
		}

		foreach (FlFontLocalizeParameter param in _localizeParameterList)
		{
			// A target string such as "a,b" becomes "a" and "b"; spaces are kept, so "a, b" yields
			// " b", which matches only " b".
			string[] targets = param.LocalizeTarget.Split(',');
			if (targets.Length > 0)
			{
				foreach (string target in targets)
				{
					if (localizeTarget.ToLower() == target.ToLower())
					{
						return param;
					}
				}
			}
		}
		// With no match, the first entry acts as the default.
		return _localizeParameterList[0];
	}

}
}
