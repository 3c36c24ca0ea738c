/*
 * Base behaviour for my-page menu screens made of a set of card panels. Initialize stores the
 * parent menu and records each panel's position, and once per instance it hands the panel objects
 * to the optional card animation component. RestoreCardPanelPosition later puts the panels back
 * and resets their effects. ShowMenu moves the chosen panel left, hides or fades the other panels,
 * and slides the menu root in from the right. Helpers wrap iTween moves and UITweenAlpha fades,
 * and SetMaintenanceVisible creates or reuses a maintenance plate over a button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyPageItem : MonoBehaviour
{
	/// <summary>
	/// Horizontal offset for the appear animation; AppearAnimationFromRight adds it to the object's
	/// current local x.
	/// </summary>
	protected const float APPEAR_ANIMATION_DISTANCE_X = 1000f;

	protected const float APPEAR_ANIMATION_TIME = 0.3f;

	protected const float APPEAR_ANIMATION_DELAY = 0.1f;

	protected const float TWEEN_MOVE_TIME = 0.3f;

	protected const float TWEEN_DELAY_TIME = 0.1f;

	/// <summary>
	/// Local x that MoveCardPanelLeftPosition tweens the selected panel to.
	/// </summary>
	private const float CARD_PANEL_LEFT_X = -328f;

	[SerializeField]
	private MyPageCardPanelAnimation _cardMove;

	[SerializeField]
	protected MyPageCardPanel[] _cardPanelList;

	private MyPageMenu _parent;

	/// <summary>
	/// Makes AttachAtlas attach the atlas at most once per instance.
	/// </summary>
	private bool _isAttachAtlasEnd;

	/// <summary>
	/// Local positions keyed by GameObject instance ID; saving the same object again overwrites its
	/// earlier entry.
	/// </summary>
	private Dictionary<int, Vector3> _defaultPosition = new Dictionary<int, Vector3>();

	/// <summary>
	/// Lets the panel list go to the card animation only on the first Initialize, although
	/// positions are saved again on every call.
	/// </summary>
	private bool cardAnimationInitialized;

	public MyPageCardPanel[] CardPanelList
	{
		get
		{
			return this._cardPanelList;
		}
	}

	protected bool IsCardMoving
	{
		get
		{
			// False when no card animation is assigned, so callers need no null test.
			return this._cardMove != null && this._cardMove.IsCardMoving;
		}
	}

	public TopBar TopBar
	{
		get
		{
			return this._parent.TopBar;
		}
	}

	protected MyPageCardPanelAnimation CardAnimation
	{
		get
		{
			return this._cardMove;
		}
	}

	protected MyPageMenu Parent
	{
		get
		{
			return this._parent;
		}
	}

	public bool IsEnableFooterCurrentMenu
	{
		get;
		set;
	}

	public virtual void Initialize(MyPageMenu parent)
	{
		this._parent = parent;
		// Runs on every call, before the one-time setup, so the animation's default positions
		// follow the current layout.
		this.SaveCardPanelDefaultPosition();
		if (!this.cardAnimationInitialized)
		{
			this.cardAnimationInitialized = true;
			if (this._cardMove != null)
			{
				GameObject[] cardPanelObjects = new GameObject[this._cardPanelList.Length];
				for (int i = 0; i < this._cardPanelList.Length; i++)
				{
					cardPanelObjects[i] = this._cardPanelList[i].gameObject;
				}
				this._cardMove.SetCardPanelList(cardPanelObjects);
			}
		}
	}

	public virtual void Show(bool skipCardAnimation = false)
	{
		base.gameObject.SetActive(true);
		// Each Show clears the footer flag.
		this.IsEnableFooterCurrentMenu = false;
	}

	public virtual void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public virtual void OnClose()
	{
	}

	public void AttachAtlas()
	{
		if (this._isAttachAtlasEnd)
		{
			return;
		}
		this._isAttachAtlasEnd = true;
		UIManager.GetInstance().AttachAtlas(base.gameObject, true);
	}

	protected void StartCardPanelAppearAnimation()
	{
		if (this._cardMove != null)
		{
			this._cardMove.StartCardPanelAnimation(false);
		}
	}

	protected void SaveCardPanelDefaultPosition()
	{
		int count = this._cardPanelList.Length;
		// With zero panels nothing is saved and the animation keeps its previous default
		// positions.
		if (count > 0)
		{
			Vector3[] positions = new Vector3[count];
			for (int i = 0; i < count; i++)
			{
				positions[i] = this._cardPanelList[i].SavePosition();
			}
			if (this._cardMove != null)
			{
				this.CardAnimation.UpdateCardPanelDefaultPosition(positions);
			}
		}
	}

	protected void RestoreCardPanelPosition()
	{
		if (this._cardPanelList == null)
		{
			return;
		}
		for (int i = 0; i < this._cardPanelList.Length; i++)
		{
			if (!(this._cardPanelList[i] == null))
			{
				this._cardPanelList[i].RestoreSavedPosition();
				this._cardPanelList[i].gameObject.SetActive(true);
				// FadeOutCardPanel turns the effect off, so switching it off and then on forces a
				// fresh activation whatever state it was in.
				this._cardPanelList[i].EffectActive = false;
				this._cardPanelList[i].EffectActive = true;
				this._cardPanelList[i].CheckMaintenanceType();
				// The UITweenAlpha left by an earlier fade-out is destroyed so it cannot keep
				// driving the panel's alpha.
				UITweenAlpha tweenAlpha = this._cardPanelList[i].GetComponent<UITweenAlpha>();
				if (tweenAlpha != null)
				{
					UnityEngine.Object.Destroy(tweenAlpha);
				}
			}
		}
	}

	public virtual void OnMyPageInfoReceive()
	{
		if (this._cardPanelList != null)
		{
			for (int i = 0; i < this._cardPanelList.Length; i++)
			{
				if (!(this._cardPanelList[i] == null))
				{
					this._cardPanelList[i].CheckMaintenanceType();
				}
			}
		}
		// The fast competition data is cleared every time my-page info arrives, even when there
		// are no panels.
		OCFastCompetitionManager.GetInstance().ClearData();
	}

	protected void RemoveITween(GameObject obj)
	{
		iTween tween = obj.GetComponent<iTween>();
		if (tween != null)
		{
			UnityEngine.Object.Destroy(tween);
		}
	}

	protected void TweenMoveTo(GameObject obj, float x)
	{
		// Any running iTween is removed first so the new move does not compete with it.
		this.RemoveITween(obj);
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			x,
			"time",
			0.3f,
			"delay",
			0.1f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		});
		iTween.MoveTo(obj, args);
	}

	protected void TweenMoveTo(GameObject obj, float x, float y)
	{
		this.RemoveITween(obj);
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			x,
			"y",
			y,
			"time",
			0.3f,
			"delay",
			0.1f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		});
		iTween.MoveTo(obj, args);
	}

	protected void MoveCardPanelLeftPosition(GameObject moveObj)
	{
		this.CardAnimation.StopMove();
		this.TweenMoveTo(moveObj, -328f);
	}

	public void AppearAnimationFromRight(GameObject obj)
	{
		this.RemoveITween(obj);
		obj.gameObject.SetActive(true);
		// MoveFrom animates from the offset back to the current spot; for example, a root at x 0
		// slides in from x 1000 over 0.3 s after a 0.1 s delay.
		Hashtable args = iTween.Hash(new object[]
		{
			"x",
			obj.transform.localPosition.x + 1000f,
			"time",
			0.3f,
			"delay",
			0.1f,
			"islocal",
			true,
			"easetype",
			iTween.EaseType.easeOutExpo
		});
		iTween.MoveFrom(obj, args);
	}

	protected void FadeOutCardPanel(MyPageCardPanel panel, Action onFinish)
	{
		panel.EffectActive = false;
		// AddMissingComponent reuses the panel's UITweenAlpha or adds one. onFinish is invoked
		// without a check, so it must not be null.
		MyPageItem.FadeOutObject(NGUITools.AddMissingComponent<UITweenAlpha>(panel.gameObject), delegate
		{
			onFinish.Invoke();
		});
	}

	protected void FadeOutCardPanelAndNonActive(MyPageCardPanel panel)
	{
		this.FadeOutCardPanel(panel, delegate
		{
			panel.gameObject.SetActive(false);
		});
	}

	protected static void FadeOutObject(UITweenAlpha tweenAlpha, Action onFinish = null)
	{
		tweenAlpha.End();
		FadeUtility.FadeOutObject(tweenAlpha, onFinish);
	}

	protected static void FadeInObject(UITweenAlpha tweenAlpha, Action onFinish = null)
	{
		tweenAlpha.End();
		FadeUtility.FadeInObject(tweenAlpha, onFinish);
	}

	protected void ResetAlphaAndRemoveTween(UISprite spriteObj)
	{
		UITweenAlpha tweenAlpha = spriteObj.GetComponent<UITweenAlpha>();
		if (tweenAlpha != null)
		{
			UnityEngine.Object.Destroy(tweenAlpha);
		}
		spriteObj.alpha = 1f;
	}

	/// <summary>
	/// Returns the plate to keep: either the one passed in or one created from the prefab the first
	/// time maintenance is on. Callers store the result and pass it back on the next call.
	/// </summary>
	public static CardPanelMaintenancePlate SetMaintenanceVisible(bool isMaintenance, UIButton button, CardPanelMaintenancePlate currentPlate, int buttonLabelDepth)
	{
		if (isMaintenance)
		{
			if (currentPlate == null)
			{
				GameObject original = GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/Menu/CardPanelMaintenancePlate");
				GameObject plateObject = NGUITools.AddChild(button.gameObject, original);
				currentPlate = plateObject.GetComponent<CardPanelMaintenancePlate>();
				// The plate's depth is one above the button label so that it draws over the label.
				currentPlate.SetDepth(buttonLabelDepth + 1);
			}
			if (!currentPlate.gameObject.activeSelf)
			{
				currentPlate.gameObject.SetActive(true);
			}
			// The whole button subtree is greyed, then the plate alone is ungreyed so it keeps its
			// normal colours.
			UIManager.SetObjectToGrey(button.gameObject, true, true);
			UIManager.SetObjectToGrey(currentPlate.gameObject, false, true);
			button.isEnabled = false;
		}
		else
		{
			// Turning maintenance off hides the plate but keeps it for reuse.
			if (currentPlate != null)
			{
				currentPlate.gameObject.SetActive(false);
			}
			UIManager.SetObjectToGrey(button.gameObject, false, true);
			button.isEnabled = true;
		}
		return currentPlate;
	}

	protected void SaveDefaultPosition(GameObject obj)
	{
		if (obj != null)
		{
			this._defaultPosition[obj.GetInstanceID()] = obj.transform.localPosition;
		}
	}

	protected void RestoreDefaultPosition(GameObject obj)
	{
		// An object that was never saved keeps its current position.
		if (this._defaultPosition.ContainsKey(obj.GetInstanceID()))
		{
			obj.transform.localPosition = this._defaultPosition[obj.GetInstanceID()];
		}
	}

	protected void ShowMenu(MyPageCardPanel selectedPanel, GameObject menuRoot, bool isAnimate)
	{
		// Panels are skipped by comparing i with Index, so Index must equal the panel's slot in
		// CardPanelList.
		int index = selectedPanel.Index;
		// Starting from the saved position means the move to the left always begins from the same
		// place.
		selectedPanel.RestoreSavedPosition();
		this.MoveCardPanelLeftPosition(selectedPanel.gameObject);
		if (isAnimate)
		{
			this.CardAnimation.OnClicked(index, true);
		}
		for (int i = 0; i < this.CardPanelList.Length; i++)
		{
			if (i != index)
			{
				MyPageCardPanel myPageCardPanel = this.CardPanelList[i];
				if (myPageCardPanel.gameObject.activeSelf)
				{
					// Animated hiding fades the panel and deactivates it in the fade callback;
					// otherwise the panel is deactivated at once. Panels that are already inactive
					// are left alone.
					if (isAnimate)
					{
						this.FadeOutCardPanelAndNonActive(myPageCardPanel);
					}
					else
					{
						myPageCardPanel.gameObject.SetActive(false);
					}
				}
			}
		}
		menuRoot.SetActive(true);
		// The root is reset to its saved default first, so the slide-in offset is measured from
		// that point and not from wherever an earlier animation left it.
		this.RestoreDefaultPosition(menuRoot);
		this.AppearAnimationFromRight(menuRoot);
	}

	public void EndState()
	{
		if (this._cardMove != null)
		{
			this._cardMove.EndCardState();
		}
	}
}
