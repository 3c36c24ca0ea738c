/*
 * Wraps the my-page home screen. Show and Hide switch the contents root, Show also makes every
 * AspectCameraPerspective in the scene recompute its field of view before the center card moves
 * into the camera, and card loading, counting and reloading go to the center card component.
 * Initialize assigns the menu to the card detail, and the tutorial methods grey out or restore the
 * character menu's evolution button.
 */
using System;
using UnityEngine;

public class MyPageHomeStatic : MonoBehaviour
{
	[SerializeField]
	private MyPageCenterCard _centerCardMove;
	[SerializeField]
	private MyPageCharaMenu _charaMenu;
	[SerializeField]
	private MyPageCardDetail _cardDetail;
	[SerializeField]
	private GameObject _contentsRoot;
	[SerializeField]
	private MyPageMenu _myPageMenu;

	public bool CardLoadFinish
	{
		get
		{
			return this._centerCardMove.CardLoadFinish;
		}
	}

	public void CenterCardCreateStart(Action onFinish)
	{
		this._centerCardMove.LoadDeckInfo(onFinish);
	}

	public void OnDestroy()
	{
		// Unity's overloaded null check also skips a character menu that has already been
		// destroyed during teardown.
		if (this._charaMenu != null)
		{
			this._charaMenu.SaveCenterCardIndex();
		}
	}

	public void Show()
	{
		this._contentsRoot.SetActive(true);
		AspectCameraPerspective[] array = UnityEngine.Object.FindObjectsOfType<AspectCameraPerspective>();
		for (int i = 0; i < array.Length; i++)
		{
			AspectCameraPerspective aspectCameraPerspective = array[i];
			aspectCameraPerspective.UpdateFov();
		}
		this._centerCardMove.MoveInCameraCard();
	}

	public void Hide()
	{
		this._contentsRoot.SetActive(false);
	}

	public int GetDetailCardCount()
	{
		return this._centerCardMove.GetDetailCardCount();
	}

	public void Initialize()
	{
		this._cardDetail.MyPageMenuClass = this._myPageMenu;
	}

	public void NtCheckCardDetailWindowVisible()
	{
		if (this._cardDetail.CardDetailWindow.IsVisible)
		{
			this._cardDetail.CardDetailWindow.HideDetail();
		}
	}

	public void SetTutorialMode()
	{
		UIManager.SetObjectToGrey(this._charaMenu.EvolutionButton.gameObject, true, true);
	}

	public void FinishFirstTips()
	{
		// The active state is read before ungreying and written back afterwards, so finishing the
		// tips leaves the button's visibility as it was.
		bool activeSelf = this._charaMenu.EvolutionButton.gameObject.activeSelf;
		UIManager.SetObjectToGrey(this._charaMenu.EvolutionButton.gameObject, false, true);
		this._charaMenu.EvolutionButton.gameObject.SetActive(activeSelf);
	}

	public void ReloadCardCircle()
	{
		this._centerCardMove.ReloadCardCircle();
	}
}
