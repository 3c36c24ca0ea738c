using System;
using System.Collections;
using UnityEngine;
using Wizard;

/// <summary>
/// フェードとローディング (the fade, the touch blocker and the loading overlays)
/// </summary>
public partial class UIManager
{
	public const string LOADING_PREFAB_ROOT = "UI/Loading/";

	#region ローディングのプレハブ
	public LoadingInScene LoadingInScenePrefab { get { return LoadLoadingPrefab<LoadingInScene>("LoadingInScene"); } }
	public LoadingInScene LoadingInSceneCenterPrefab { get { return LoadLoadingPrefab<LoadingInScene>("LoadingInSceneCenter"); } }
	public LoadingInScene LoadingInSceneMatchingPrefab { get { return LoadLoadingPrefab<LoadingInScene>("LoadingInSceneMatching"); } }
	public LoadingInScene LoadingInSceneBattlePrefab { get { return LoadLoadingPrefab<LoadingInScene>("LoadingInSceneBattle"); } }
	public LoadingInScene LoadingForNetworkOfflinePrefab { get { return LoadLoadingPrefab<LoadingInScene>("LoadingForNetworkOffline"); } }
	public LoadingBase LoadingInDownLoadPrefab { get { return LoadLoadingPrefab<LoadingBase>("LoadingInDownLoad"); } }

	private static T LoadLoadingPrefab<T>(string name) where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>(LOADING_PREFAB_ROOT + name);
		return prefab != null ? prefab.GetComponent<T>() : null;
	}
	#endregion

	#region フェード
	/// <summary>
	/// Fades to black; onFinish runs once the screen is black.
	/// </summary>
	public void CreatFadeClose(Action onFinish = null)
	{
		_fadeManager.setFadeClose(onFinish);
	}

	/// <summary>
	/// Fades from black back to the screen; onFinish runs once it is clear.
	/// </summary>
	public void CreatFadeOpen(Action onFinish = null)
	{
		// Opening a screen that is not dark has nothing to fade.
		if (_fadeManager.getFadeScene() == FadeManager.FadeScene.NONE)
		{
			if (onFinish != null)
			{
				onFinish();
			}
			return;
		}
		_fadeManager.setFadeOpen(onFinish);
	}

	public void CreatFadeBlack()
	{
		_fadeManager.setBlack();
	}

	/// <summary>
	/// Stops any fade and clears the screen at once.
	/// </summary>
	public void CreatFadeStop()
	{
		_fadeManager.Close();
	}

	/// <summary>
	/// Makes sure the fade stands clear over the screen before an overlay is shown.
	/// </summary>
	public void CreatFadeObj()
	{
		if (_fadeManager.getFadeScene() != FadeManager.FadeScene.FEAD_OUT)
		{
			_fadeManager.Close();
		}
	}

	public bool isFading()
	{
		FadeManager.FadeScene scene = _fadeManager.getFadeScene();
		return scene == FadeManager.FadeScene.FEAD_IN || scene == FadeManager.FadeScene.FEAD_OUT;
	}

	public bool NtIsHasBlackFade()
	{
		return _fadeManager.getFadeScene() == FadeManager.FadeScene.BLACK;
	}

	/// <summary>
	/// Shows the touch blocker: taps go nowhere while it is up.
	/// </summary>
	public void OpenNotTouch()
	{
		if (_notTouchObject != null)
		{
			_notTouchObject.SetActive(true);
		}
	}

	public void offNotTouch()
	{
		if (_notTouchObject != null)
		{
			_notTouchObject.SetActive(false);
		}
	}
	#endregion

	#region ローディング
	public bool isOpenLoading()
	{
		return LoadingViewManager.IsOpenAny();
	}

	public void createInSceneLoading(bool notBlack = false, bool notCollider = false, bool force = true, int playIndex = -1)
	{
		LoadingViewManager.CreateInScene(notBlack, notCollider, force, playIndex);
	}

	public void closeInSceneLoading(bool force = true)
	{
		LoadingViewManager.CloseInScene(force);
	}

	/// <summary>
	/// The loading overlay in the screen's centre. block false lets taps through (notCollider);
	/// doDark asks for the dark backing, which the centre overlay always has; centerIcon is taken
	/// (the overlay has the one icon).
	/// </summary>
	public void createInSceneCenterLoading(bool notBlack = false, bool notCollider = false, bool force = true, string overrideText = null, bool centerIcon = true, bool block = true, bool doDark = false)
	{
		LoadingViewManager.CreateInSceneCenter(notBlack && !doDark, notCollider || !block, force, overrideText);
	}

	/// <summary>
	/// Fades the centre overlay out. isDelay, isFullScreen and immediate are the callers' other
	/// names for how it goes; the overlay always fades the same way here.
	/// </summary>
	public void closeInSceneCenterLoading(bool force = true, bool disableCollider = false, bool isDelay = false, bool isFullScreen = true, bool immediate = false)
	{
		LoadingViewManager.CloseInSceneCenter(force, disableCollider);
	}

	public LoadingInScene createInSceneLoadingMatching(bool notBlack = false, bool notCollider = false)
	{
		return LoadingViewManager.CreateInSceneMatching(notBlack, notCollider);
	}

	public LoadingInScene CloseInSceneLoadingMatching()
	{
		return LoadingViewManager.CloseInSceneMatching();
	}

	public LoadingInScene createInSceneLoadingBattle(bool notBlack = false, bool notCollider = false)
	{
		return LoadingViewManager.CreateInSceneBattle(notBlack, notCollider);
	}

	public LoadingInScene CloseInSceneLoadingBattle()
	{
		return LoadingViewManager.CloseInSceneBattle();
	}

	/// <summary>
	/// The battle loading of the offline competition: the battle overlay, with its back shown.
	/// </summary>
	private LoadingInScene _ocLoadingBattle;

	public LoadingInScene createOCLoadingBattle()
	{
		_ocLoadingBattle = LoadingViewManager.CreateInSceneBattle(false, false);
		return _ocLoadingBattle;
	}

	public void ShowOCLoadingBack()
	{
		if (_ocLoadingBattle != null)
		{
			_ocLoadingBattle.gameObject.SetActive(true);
		}
	}

	public void CloseOCLoadingBattle()
	{
		if (_ocLoadingBattle != null)
		{
			LoadingViewManager.CloseInSceneBattle();
			_ocLoadingBattle = null;
		}
	}

	public bool IsShowingOCLoadingBattle()
	{
		return _ocLoadingBattle != null && _ocLoadingBattle.gameObject.activeInHierarchy && !_ocLoadingBattle.IsFadeout;
	}

	/// <summary>
	/// Shows how far the watched battle's data has come, on the battle loading.
	/// </summary>
	public void SetLoadingTip(int now, int max)
	{
		LoadingInScene loading = LoadingViewManager.CreateInSceneBattle(false, false);
		if (loading != null && loading.ProgressObj != null)
		{
			loading.ProgressObj.setMaxAssetsNum(true, max);
			loading.ProgressObj.setLoadingComment(string.Format("{0}/{1}", now, max));
		}
	}
	#endregion
}
