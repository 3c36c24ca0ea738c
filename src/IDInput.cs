/*
 * Implements a fixed-length digit pad inside a dialog. Digit buttons write their GameObject name
 * into the next blank label of the layout whose label count matches the requested length. Clear
 * removes the last digit, and paste fills every slot from the clipboard. The dialog's decide
 * button is enabled only when every slot is filled. An optional min/max range blanks the input and
 * slides in a notice when violated. InitInputID must run before any input.
 */
using UnityEngine;
using System.Collections;
using System;

public class IDInput : MonoBehaviour
{

	#region NGUI component's reference
	[SerializeField]
	private UIButton[] m_InputBtns;			// 数字ボタン
	[SerializeField]
	private UIButton m_InputClearBtn;		// 選択削除ボタン
	private UIButton m_InputOKBtn;			// 決定ボタン
	[SerializeField]
	private LayoutSet[] _layoutSet;
	private LayoutSet _currentLayout;
	#endregion
	
	private int InputIndex = 0;				// 入力可能桁
	[HideInInspector]
	public string InputID{ get; set;}		// 入力値
	private int _maxIndex = 0;				// 最大桁
	private const string BrankText = "_";

	public DialogBase _CurrentDialogBase = null;
	/// <summary>
	/// Setting the dialog also puts this panel one depth above the dialog's panel, so the pad draws
	/// over it.
	/// </summary>
	public DialogBase CurrentDialogBase
	{
		get{ return _CurrentDialogBase; }
		set{

			UIPanel panel = GetComponent<UIPanel> ();
			if (panel != null && value != null) {
				panel.depth = value.GetPanelDepth () + 1;
			}
			_CurrentDialogBase = value; 
		}
	}

	#region プレハブ作製
	// フレンドの登録時とか

	public static IDInput Create(GameObject parentObj)
	{
		return NGUITools.AddChild(parentObj, UIManager.GetInstance().IdInputPrefab).GetComponent<IDInput>();

	}

	/// <summary>
	/// プレハブ作製
	/// </summary>
	/// <param name="dialogTitle">ダイアログタイトル</param>
	/// <param name="number">入力桁数</param>
	/// <param name="onDecide">決定</param>
	public static void StartInputDialog(string dialogTitle, int number,Action<string> onDecide)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.XL);

		dialog.SetTitleLabel(dialogTitle);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
		IDInput input = Create(dialog.gameObject);
		input.CurrentDialogBase = dialog;

		input.InitInputID(number);
		dialog.onPushButton1 = () => {
			onDecide(input.InputID);
		};
	}
	#endregion

	public void InitInputID(int maxCount)
	{
		InputIndex = 0;
		InputID = "";
		// _maxIndex is the last zero-based slot. For maxCount 8, slots 0 to 7 are valid, and
		// InputIndex 8 means the input is full.
		_maxIndex = maxCount - 1;

		for(int i = 0; i < m_InputBtns.Length; i++ )
		{
			UIEventListener.Get(m_InputBtns[i].gameObject).onClick += this.InputNum;
		}

		// The layout shown is the one whose label count equals maxCount; if several match, the
		// last one becomes _currentLayout.
		foreach(LayoutSet layout in _layoutSet)
		{
			if(layout._label.Length == maxCount)
			{
				layout._root.SetActive(true);
				_currentLayout = layout;
			}
			else
			{
				layout._root.SetActive(false);
			}
		}
		
		if(_currentLayout == null)
		{
			Debug.LogError("未知の桁数です");
		}

		for(int i = 0;i < _currentLayout._label.Length; i++ )
		{
			_currentLayout._label[i].text = "_";
		}

		UIEventListener.Get(m_InputClearBtn.gameObject).onClick += this.ClearNum;

		//初期態でのボタン灰色化
        Invoke("SetButtonEnabled", 0.01f); 

		// ペーストボタン
		UIManager.SetObjectToGrey(m_InputPasteBtn.gameObject, !CheckClipboard (), true);
		m_FrameTip.gameObject.SetActive (CheckClipboard ());
		m_FrameTip.transform.position = m_InputPasteBtn.transform.position;
		UIEventListener.Get(m_InputPasteBtn.gameObject).onClick += this.PasteNum;
    }

    /// <summary>
    /// Called through a short Invoke from InitInputID, so the decide button starts disabled until
    /// every slot is filled.
    /// </summary>
    private void SetButtonEnabled()
    {
        CurrentDialogBase.SetButtonDisable(true, false, false, false);
    }

	public void InputNum(GameObject g)
	{
			
		// Presses after the last slot is filled are ignored. The text entered is the pressed
		// button's GameObject name.
		if( InputIndex <= _maxIndex )
		{
			int oldIndex = InputIndex;

			string str = g.name;
			_currentLayout._label[InputIndex].text = str;
			JoinNums();

			InputIndex++;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

			//最後の一桁をいれたら且つ数値制限がある場合数値チェック
			if (oldIndex == _maxIndex) {
				if (limitMin > -1 || limitMax > -1) {
					CheckInputNum ();
				}
			}

			if( InputIndex > _maxIndex )
			{
				// After a failed range check InputIndex is back at 0, so decide stays disabled.
				CurrentDialogBase.SetButtonDisable(false, false, false, false);
			}
		}
	}
	
	public void ClearNum(GameObject g)
	{
		// Only the latest digit is blanked, and decide is always disabled because the input is no
		// longer complete.
		if(InputIndex > 0)
		{
			InputIndex--;
			_currentLayout._label[InputIndex].text = "_";
			
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);

			CurrentDialogBase.SetButtonDisable(true, false, false, false);
		}
	}
	
	private void JoinNums()
	{
		string strNum = "";
		// Building stops at the first blank, so InputID holds only the leading filled digits;
		// labels 1,2,_,_ give "12".
		for(int i=0; i<=_maxIndex; ++i)
		{	
			if(_currentLayout._label[i].text == "_")
			{
				break;
			}
			else
			{
				strNum += _currentLayout._label[i].text;
			}
		}
		InputID = strNum;
	}

	//数値チェック
	private int limitMin = -1;
	private int limitMax = -1;
	private void CheckInputNum()
	{
		int inputValue = 0;
		int.TryParse (InputID, out inputValue);
		// Text that fails to parse is tested as 0. An out-of-range value blanks every slot,
		// rewinds InputIndex to 0 and starts the notice.
		if (inputValue < limitMin || inputValue > limitMax) {
			InputIndex = 0;
			while (InputIndex <= _maxIndex) {
				_currentLayout._label [InputIndex].text = "_";
				InputIndex++;
			}
			InputIndex = 0;
			StartCoroutine (ShowLimit ());
		}
	}

	/// <summary>
	/// Setting either bound above -1 turns range checking on. des becomes the notice text.
	/// </summary>
	public void SetLimit(int min,int max,string des)
	{
		limitMin = min;
		limitMax = max;
		txtLimitDes.text = des;
	}
	
	#region 数値制限通知
	public GameObject limitRoot;
	public GameObject limitSprite;
	public UILabel txtLimitDes;
	
	private const float NEXTLABEL_MOVEIN_SEC = 0.5f;
	private static readonly Vector3 NEXTLABEL_POS_FRAMEIN = new Vector3(1500f, 0f, 0f);
	private const iTween.EaseType	NEXTLABEL_MOVEIN_EASETYPE = iTween.EaseType.easeInOutExpo;
	private const float NEXTLABEL_MOVEOUT_SEC = 0.3f;
	private static readonly Vector3 NEXTLABEL_POS_FRAMEOUT = new Vector3(-1500f, 0f, 0f);
	private const iTween.EaseType	NEXTLABEL_MOVEOUT_EASETYPE = iTween.EaseType.easeInOutExpo;
	private const float NEXTLABEL_MOVEWAIT_SEC = 1.5f;

	/// <summary>
	/// Slides the notice in from x 1500 over 0.5 s while fading in and unfolding the sprite
	/// vertically. It keeps the notice up about 2.1 s from the start, then slides it out to x -1500
	/// over 0.3 s while fading and folding it, and hides it.
	/// </summary>
	public IEnumerator ShowLimit()
	{
		// 座標を調整し、表示
		limitRoot.SetActive(true);
		// 座標( (1500,0,0) ->  (0, 0, 0) )
		limitRoot.transform.localPosition = NEXTLABEL_POS_FRAMEIN;
		limitRoot.GetComponent<UIPanel> ().alpha = 0f;
		
		// フレーム移動
		TweenAlpha.Begin (limitRoot, NEXTLABEL_MOVEIN_SEC, 1f);
		iTween.Stop(limitRoot);
		iTween.MoveTo(limitRoot, iTween.Hash(
			"islocal", true,
			"x", 0f,
			"time", NEXTLABEL_MOVEIN_SEC,
			"easetype", NEXTLABEL_MOVEIN_EASETYPE
		));
		// ラベル拡大
		limitSprite.transform.localScale = new Vector3(1f, 0.01f, 1f);
		iTween.Stop(limitSprite);
		iTween.ScaleTo(limitSprite, iTween.Hash(
			"y", 1f,
			"time", NEXTLABEL_MOVEIN_SEC,
			"easetype", NEXTLABEL_MOVEIN_EASETYPE
		));
		
		// 待機
		yield return new WaitForSeconds(0.1f);
		
		SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
		soundMgr.PlaySe(Se.TYPE.SYS_MAP_CUTIN_TEXT);
		
		// 待機
		yield return new WaitForSeconds(2f);
		
		// フレーム移動

		TweenAlpha.Begin (limitRoot, NEXTLABEL_MOVEOUT_SEC, 0f);
		iTween.Stop(limitRoot);
		iTween.MoveTo(limitRoot, iTween.Hash(
			"islocal", true,
			"x", NEXTLABEL_POS_FRAMEOUT.x,
			"time", NEXTLABEL_MOVEOUT_SEC,
			"easetype", NEXTLABEL_MOVEOUT_EASETYPE
		));
		
		// ラベル縮小
		limitSprite.transform.localScale = Vector3.one;
		iTween.Stop(limitSprite);
		iTween.ScaleTo(limitSprite, iTween.Hash(
			"y", 0.01f,
			"time", NEXTLABEL_MOVEOUT_SEC,
			"easetype", NEXTLABEL_MOVEOUT_EASETYPE
		));
		
		// SE再生
		soundMgr.PlaySe(Se.TYPE.SYS_MAP_CUTIN_TEXT);
		
		// 待機
		yield return new WaitForSeconds(NEXTLABEL_MOVEOUT_SEC);
		// 非表示
		limitRoot.SetActive(false);

	}
	#endregion


	// ペースト用ボタン
	[SerializeField]
	private UIButton m_InputPasteBtn;
	[SerializeField]
	private UISprite m_FrameTip;

	private bool CheckClipboard()
	{
		string clipboard = BrivoRix.Unity3d.SdkU3d.GetStringFromClipboard ();
		int clipboardValue = 0;
		// Accepts only non-empty text with exactly one character per slot that parses as an int;
		// with 4 slots, "0042" passes but "42" and "12a4" do not.
		if (!string.IsNullOrEmpty(clipboard) && clipboard.Length-1 == _maxIndex && int.TryParse(clipboard, out clipboardValue)) {
			return true;
		}
		return false;
	}

	public void PasteNum(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
		string clipboard = BrivoRix.Unity3d.SdkU3d.GetStringFromClipboard ();
		int clipboardValue = 0;
		if (!string.IsNullOrEmpty(clipboard) && clipboard.Length-1 == _maxIndex && int.TryParse(clipboard, out clipboardValue)) {
			// Pasting applies the same range check as typed input.
			InputIndex = 0;
			// Each clipboard character fills its own slot, leaving InputIndex one past the end. A
			// failed range check resets it to 0, which then keeps decide disabled.
			while( InputIndex <= _maxIndex )
			{
				string str = clipboard.Substring(InputIndex,1);
				_currentLayout._label[InputIndex].text = str;
				InputIndex++;
			}
			JoinNums();
			if (limitMin > -1 || limitMax > -1) {
				CheckInputNum ();
			}
			if( InputIndex > _maxIndex )
			{
				CurrentDialogBase.SetButtonDisable(false, false, false, false);
			}
			else
			{
				CurrentDialogBase.SetButtonDisable(true, false, false, false);
			}
			
		}
	}

	/// <summary>
	/// The paste button's grey state and its tip are refreshed whenever the app regains focus,
	/// because the clipboard is read only at init and on focus.
	/// </summary>
	private void OnApplicationFocus(bool isFocus)
	{
		if (isFocus) {
			UIManager.SetObjectToGrey(m_InputPasteBtn.gameObject, !CheckClipboard (), true);
			m_FrameTip.gameObject.SetActive (CheckClipboard ());
		}
	}
	
	/// <summary>
	/// Serializable so each digit-count layout can be set up in the inspector: a root to show or
	/// hide, and its ordered slot labels.
	/// </summary>
	[Serializable]
	public class LayoutSet
	{
		public GameObject _root;
		public UILabel[] _label;
	}
}
