using UnityEngine;
using Wizard;

/// <summary>
/// The content of a text input dialog: the input with a label above and a hint below, and an
/// optional toggle. Create opens a dialog holding one; its labels are the dialog's
/// InputAreaObjs (0: the input's text, 1: above, 2: below, 3: spare).
/// </summary>
public class InputDialog : MonoBehaviour
{
	public const string PREFAB_NAME = "InputDialog";

	[SerializeField]
	private NguiObjs _inputAreaObjs;
	[SerializeField]
	private UIInput _input;
	[SerializeField]
	private UIToggle _toggle;

	// 全角で表示できる文字数
	public int DisplayCharacterLimit { get; private set; }

	public NguiObjs InputAreaObjs
	{
		get { return _inputAreaObjs; }
	}

	public UIInput Input
	{
		get { return _input; }
	}

	/// <summary>
	/// The text typed, or the text to start with.
	/// </summary>
	public string InputAreaLabel
	{
		get { return _input.value; }
		set { _input.value = value ?? ""; }
	}

	public string TopLabelText
	{
		get { return _inputAreaObjs.labels[1].text; }
		set { _inputAreaObjs.labels[1].text = value; }
	}

	public string BottomLabelText
	{
		get { return _inputAreaObjs.labels[2].text; }
		set { _inputAreaObjs.labels[2].text = value; }
	}

	public bool EnableToggleDisplay
	{
		get { return _toggle.gameObject.activeSelf; }
		set { _toggle.gameObject.SetActive(value); }
	}

	public bool ToggleChecked
	{
		get { return _toggle.value; }
		set { _toggle.value = value; }
	}

	/// <summary>
	/// Opens a dialog with a text input of at most characterLimit characters, with a decide
	/// button.
	/// </summary>
	public static DialogBase Create(int characterLimit, int displayCharacterLimit, UIInput.KeyboardType keyboardType)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		GameObject prefab = Resources.Load<GameObject>(UIManager.DIALOG_PREFAB_ROOT + PREFAB_NAME);
		GameObject obj = Instantiate(prefab);
		InputDialog inputDialog = obj.GetComponent<InputDialog>();
		inputDialog._input.characterLimit = characterLimit;
		inputDialog._input.keyboardType = keyboardType;
		inputDialog.DisplayCharacterLimit = displayCharacterLimit;
		inputDialog.EnableToggleDisplay = false;
		dialog.SetObj(obj);
		dialog.InputAreaObjs = inputDialog._inputAreaObjs;
		dialog.InputDialog = inputDialog;
		dialog.SetSize(DialogBase.Size.S);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
		return dialog;
	}

	/// <summary>
	/// Cuts the text of the input being edited to the limit.
	/// </summary>
	public static void TextInputLimitCheck(int characterLimit)
	{
		UIInput input = UIInput.current != null ? UIInput.current : UIInput.selection;
		if (input != null && characterLimit > 0 && input.value != null && input.value.Length > characterLimit)
		{
			input.value = input.value.Substring(0, characterLimit);
		}
	}

	/// <summary>
	/// The plainest prefab: the input with its label, the labels above and below, a spare
	/// label and the toggle.
	/// </summary>
	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject(PREFAB_NAME);
		InputDialog inputDialog = root.AddComponent<InputDialog>();
		NguiObjs objs = root.AddComponent<NguiObjs>();
		UIInput input = PrefabBuilder.Child<UIInput>(root, "Input");
		input.gameObject.AddComponent<BoxCollider>();
		UILabel inputLabel = PrefabBuilder.Label(input.gameObject, "Label");
		input.label = inputLabel;
		objs.labels = new UILabel[]
		{
			inputLabel,
			PrefabBuilder.Label(root, "TopLabel"),
			PrefabBuilder.Label(root, "BottomLabel"),
			PrefabBuilder.Label(root, "SubLabel"),
		};
		UIToggle toggle = PrefabBuilder.Child<UIToggle>(root, "Toggle");
		toggle.gameObject.AddComponent<BoxCollider>();
		PrefabBuilder.Set(inputDialog, "_inputAreaObjs", objs);
		PrefabBuilder.Set(inputDialog, "_input", input);
		PrefabBuilder.Set(inputDialog, "_toggle", toggle);
		return root;
	}
}
