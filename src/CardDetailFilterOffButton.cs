/*
 * Shows a keyword on a button, refreshes the label and background layout for the new text, and
 * passes the stored keyword to OnClick when the button is pressed.
 */
using UnityEngine;

public class CardDetailFilterOffButton : MonoBehaviour 
{
	[SerializeField]
	private UILabel _label;
	[SerializeField]
	private UIButton _button;
	[SerializeField]
	private UISprite _backGround;
	private string _keyword;

	public System.Action<string> OnClick{ get; set; }

	private void Start()
	{
		EventDelegate.Add(this._button.onClick, delegate
		{
			Cute.EventExtension.Call(OnClick, _keyword);
		});
	}
    
	public void Initialize(string text)
	{ 
		_keyword = text;
		this._label.text = text;
		this._label.InitializeFont();
		this._label.ProcessText ();
		this._backGround.ResetAndUpdateAnchors ();
	}
}
