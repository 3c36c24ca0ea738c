using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面のベースクラス
/// One screen of the game, made and switched by UIManager. onFirstStart runs once after the
/// screen is made; onOpen each time it is shown and onClose each time it is left.
/// </summary>
public class UIBase : MonoBehaviour
{
	/// <summary>
	/// Whether the footer menu shows while this screen is open.
	/// </summary>
	public bool IsShowFooterMenu { get; set; }

	public UIManager.ViewScene ViewScene { get; private set; }

	public bool IsFirstStarted { get; private set; }

	public bool IsOpened { get; private set; }

	/// <summary>
	/// Called by UIManager once, after the screen is made.
	/// </summary>
	public void FirstStart(UIManager.ViewScene scene)
	{
		ViewScene = scene;
		IsFirstStarted = true;
		onFirstStart();
	}

	/// <summary>
	/// Shows the screen and runs onOpen.
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);
		IsOpened = true;
		onOpen();
	}

	/// <summary>
	/// Runs onClose and hides the screen.
	/// </summary>
	public void Close()
	{
		IsOpened = false;
		onClose();
		gameObject.SetActive(false);
	}

	public virtual void onFirstStart()
	{
	}

	protected virtual void onOpen()
	{
	}

	protected virtual void onClose()
	{
	}

	/// <summary>
	/// Called each frame while the screen is the view shown (UIManager.Update).
	/// </summary>
	public virtual void onMove()
	{
	}

	/// <summary>
	/// Called when the screen's atlases have loaded.
	/// </summary>
	public virtual void assetBundleEnd()
	{
	}

	/// <summary>
	/// Waits for the scene's atlases to load, then gives them to the screen's sprites.
	/// </summary>
	protected IEnumerator assetSetting()
	{
		while (!UIManager.GetInstance().getAssetBundleEnd())
		{
			yield return null;
		}
		UIManager.GetInstance().AttachAtlas(gameObject);
	}

	/// <summary>
	/// Takes the atlases from the screen's sprites, so that the scene's atlases can go.
	/// </summary>
	protected void resetAssetBaundleSetting()
	{
		foreach (UISprite sprite in GetComponentsInChildren<UISprite>(true))
		{
			sprite.atlas = null;
		}
	}

	/// <summary>
	/// Whether the shared background shows behind this screen.
	/// </summary>
	public virtual bool IsUseCommonBackground()
	{
		return false;
	}

	/// <summary>
	/// Whether the screen can be left now. A screen that must ask first returns false and runs
	/// backupExec once the player agrees.
	/// </summary>
	public virtual bool IsGetOutOfScene(Action backupExec)
	{
		return true;
	}

	/// <summary>
	/// The back button: goes to the screen left last.
	/// </summary>
	public virtual void PushTurnButton()
	{
		UIManager.GetInstance().BackViewScene();
	}

	protected virtual void OnDestroy()
	{
	}
}
