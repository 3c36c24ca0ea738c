// Stand-in for NGUI's TypewriterEffect: shows the label's text a character at a time (markup tags
// at once) at charsPerSecond, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class TypewriterEffect : MonoBehaviour
{
	/// <summary>The effect whose onFinished list is running.</summary>
	public static TypewriterEffect current;

	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>When set, the label (left invisible by its owner) is made fully opaque as the text starts.</summary>
	public bool IsSetAlpha = false;

	UILabel mLabel;
	string mFullText = "";
	int mCurrentOffset = 0;
	float mNextChar = 0f;
	bool mReset = true;
	bool mActive = false;

	public bool isActive
	{
		get { return mActive; }
	}

	/// <summary>Starts showing the label's text from its first character.</summary>
	public void ResetToBeginning()
	{
		Finish();
		mReset = true;
		mActive = true;
		mNextChar = 0f;
		mCurrentOffset = 0;
		Update();
	}

	/// <summary>Shows the whole text at once and runs onFinished, if the effect is running.</summary>
	public void Finish()
	{
		if (!mActive)
		{
			return;
		}
		mActive = false;
		if (!mReset)
		{
			mCurrentOffset = mFullText.Length;
			mLabel.text = mFullText;
		}
		RunOnFinished();
	}

	void RunOnFinished()
	{
		TypewriterEffect before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = before;
		}
	}

	void OnEnable()
	{
		mReset = true;
		mActive = true;
	}

	void OnDisable()
	{
		Finish();
	}

	void Update()
	{
		if (!mActive)
		{
			return;
		}
		if (mReset)
		{
			mCurrentOffset = 0;
			mNextChar = 0f;
			mReset = false;
			mLabel = GetComponent<UILabel>();
			mFullText = mLabel.text ?? "";
			if (IsSetAlpha)
			{
				mLabel.alpha = 1f;
				IsSetAlpha = false;
			}
		}

		while (mCurrentOffset < mFullText.Length && mNextChar <= RealTime.time)
		{
			if (charsPerSecond < 1)
			{
				charsPerSecond = 1;
			}
			if (mLabel.supportEncoding)
			{
				while (NGUIText.ParseSymbol(mFullText, ref mCurrentOffset))
				{
				}
			}
			if (mCurrentOffset >= mFullText.Length)
			{
				break;
			}
			++mCurrentOffset;
			float delay = 1f / charsPerSecond;
			mNextChar = mNextChar == 0f ? RealTime.time + delay : mNextChar + delay;
		}

		mLabel.text = mFullText.Substring(0, mCurrentOffset);

		if (mCurrentOffset >= mFullText.Length)
		{
			mLabel.text = mFullText;
			mActive = false;
			RunOnFinished();
		}
	}
}
