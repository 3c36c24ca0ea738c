/*
 * Wraps one selectable stage tile. A click on its button calls whatever delegate the owner stored
 * in _onButton, and separate setters swap the tile's texture and show or hide its off overlay.
 */
using UnityEngine;
using RaceDomainObject;
using System;

public class BattleStageChoiceObject : MonoBehaviour {

	[SerializeField]
	private UIButton _button;
	[SerializeField]
	private UITexture _texture;
	[SerializeField]
	private GameObject _offObject;
	
	public Action _onButton;
	public void Init()
	{
		// イベント削除.
		UIEventListener.Get (_button.gameObject).onClick = null;

		// イベント登録.
		UIEventListener.Get (_button.gameObject).onClick += (GameObject g) => {
			_onButton();
		};
	}
	
	// 非活性時
	public void SettingOffSelect(bool isOff)
	{
		_offObject.gameObject.SetActive (isOff);
	}
	
	public void SettingTexture(Texture texture)
	{
		_texture.mainTexture = texture;
	}
}
