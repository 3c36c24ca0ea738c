// Stand-in for NGUI's UIInput: a text field shown through a label. Setting the value validates it,
// shows it (or the default text when empty) and runs onChange; Submit runs onSubmit. Typing comes
// through Insert, as there is no keyboard.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
		Alphanumeric,
		Username,
		Name,
		Filename,
	}

	public enum KeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
	}

	/// <summary>The input whose onChange or onSubmit list is running.</summary>
	public static UIInput current;

	/// <summary>The input that has the focus.</summary>
	public static UIInput selection;

	public UILabel label;
	public KeyboardType keyboardType = KeyboardType.Default;
	public Validation validation = Validation.None;
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;

	/// <summary>Whether taking the focus selects the whole text, so typing replaces it.</summary>
	public bool selectAllTextOnFocus = true;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] protected bool mDoInit = true;
	[System.NonSerialized] bool mAllSelected = false;

	/// <summary>The text shown while the value is empty.</summary>
	public string defaultText
	{
		get
		{
			if (mDoInit)
			{
				Init();
			}
			return mDefaultText;
		}
		set
		{
			if (mDoInit)
			{
				Init();
			}
			mDefaultText = value;
			UpdateLabel();
		}
	}

	/// <summary>The label's colour while the default text shows.</summary>
	public Color DefaultColor
	{
		get
		{
			if (mDoInit)
			{
				Init();
			}
			return mDefaultColor;
		}
		set
		{
			if (mDoInit)
			{
				Init();
			}
			mDefaultColor = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get
		{
			if (mDoInit)
			{
				Init();
			}
			return mValue ?? "";
		}
		set { Set(value, true); }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (isSelected)
				{
					UICamera.selectedObject = null;
				}
			}
			else
			{
				UICamera.selectedObject = gameObject;
			}
		}
	}

	protected void Init()
	{
		if (mDoInit && label != null)
		{
			mDoInit = false;
			mDefaultText = label.text;
			mDefaultColor = label.color;
			if (!string.IsNullOrEmpty(mValue))
			{
				UpdateLabel();
			}
		}
	}

	void Start()
	{
		if (mDoInit)
		{
			Init();
		}
		if (!string.IsNullOrEmpty(mValue))
		{
			UpdateLabel();
		}
	}

	void OnDisable()
	{
		if (isSelected)
		{
			RemoveFocus();
		}
	}

	/// <summary>Sets the text after validating it; runs onChange if it changed and notify is set.</summary>
	public void Set(string value, bool notify)
	{
		if (mDoInit)
		{
			Init();
		}
		value = Validate(value ?? "");
		if (mValue != value)
		{
			mValue = value;
			UpdateLabel();
			if (notify)
			{
				ExecuteOnChange();
			}
		}
	}

	/// <summary>Types the text in, as a keyboard would: at the end, or over the whole value if it was selected on focus.</summary>
	public virtual void Insert(string text)
	{
		if (mAllSelected)
		{
			mAllSelected = false;
			value = text;
			return;
		}
		value = value + text;
	}

	/// <summary>The text with the characters the validation and the character limit allow.</summary>
	public string Validate(string val)
	{
		if (string.IsNullOrEmpty(val))
		{
			return "";
		}
		StringBuilder sb = new StringBuilder(val.Length);
		for (int i = 0; i < val.Length; ++i)
		{
			char c = val[i];
			if (validation != Validation.None)
			{
				c = Validate(sb.ToString(), sb.Length, c);
			}
			if (c != 0)
			{
				sb.Append(c);
			}
		}
		if (characterLimit > 0 && sb.Length > characterLimit)
		{
			return sb.ToString(0, characterLimit);
		}
		return sb.ToString();
	}

	protected char Validate(string text, int pos, char ch)
	{
		if (validation == Validation.None || !enabled)
		{
			return ch;
		}
		if (validation == Validation.Integer)
		{
			if (ch >= '0' && ch <= '9')
			{
				return ch;
			}
			if (ch == '-' && pos == 0 && !text.Contains("-"))
			{
				return ch;
			}
		}
		else if (validation == Validation.Float)
		{
			if (ch >= '0' && ch <= '9')
			{
				return ch;
			}
			if (ch == '-' && pos == 0 && !text.Contains("-"))
			{
				return ch;
			}
			if (ch == '.' && !text.Contains("."))
			{
				return ch;
			}
		}
		else if (validation == Validation.Alphanumeric)
		{
			if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
			{
				return ch;
			}
		}
		else if (validation == Validation.Username)
		{
			if (ch >= 'A' && ch <= 'Z')
			{
				return (char)(ch - 'A' + 'a');
			}
			if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
			{
				return ch;
			}
		}
		else if (validation == Validation.Filename)
		{
			if (ch == ':' || ch == '/' || ch == '\\' || ch == '<' || ch == '>' || ch == '|' || ch == '^' || ch == '*' || ch == ';' || ch == '"' || ch == '`' || ch == '\t' || ch == '\n')
			{
				return (char)0;
			}
			return ch;
		}
		else if (validation == Validation.Name)
		{
			char lastChar = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
			if (ch >= 'a' && ch <= 'z')
			{
				return lastChar == ' ' ? (char)(ch - 'a' + 'A') : ch;
			}
			if (ch >= 'A' && ch <= 'Z')
			{
				return lastChar != ' ' && lastChar != '\'' ? (char)(ch - 'A' + 'a') : ch;
			}
			if (ch == '\'' && lastChar != ' ' && lastChar != '\'' && !text.Contains("'"))
			{
				return ch;
			}
			if (ch == ' ' && lastChar != ' ' && lastChar != '\'')
			{
				return ch;
			}
		}
		return (char)0;
	}

	/// <summary>Shows the value in the label, or the default text in the default colour when empty.</summary>
	public void UpdateLabel()
	{
		if (label == null)
		{
			return;
		}
		if (mDoInit)
		{
			Init();
		}
		string text = mValue ?? "";
		if (string.IsNullOrEmpty(text))
		{
			label.text = mDefaultText;
			label.color = mDefaultColor;
			return;
		}
		label.text = text;
		label.color = activeTextColor;
	}

	protected void ExecuteOnChange()
	{
		if (current == null && EventDelegate.IsValid(onChange))
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}

	/// <summary>Runs the onSubmit list with the current value.</summary>
	public void Submit()
	{
		if (NGUITools.GetActive(this) && current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onSubmit);
			}
			finally
			{
				current = null;
			}
		}
	}

	public void RemoveFocus()
	{
		isSelected = false;
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			selection = this;
			mAllSelected = selectAllTextOnFocus && !string.IsNullOrEmpty(mValue);
			if (mDoInit)
			{
				Init();
			}
			if (label != null && string.IsNullOrEmpty(mValue))
			{
				label.text = "";
				label.color = activeTextColor;
			}
		}
		else if (selection == this)
		{
			selection = null;
			mAllSelected = false;
			UpdateLabel();
		}
	}

	void OnClick()
	{
		if (enabled && !isSelected)
		{
			isSelected = true;
		}
	}
}
