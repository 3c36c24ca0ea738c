using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard;

/// <summary>
/// 画面管理
/// Keeps the views (one UIBase a ViewScene), switches between them, and owns the layers that
/// dialogs, loading overlays and the fade are put in. Lives in the "_Game" scene and is kept
/// across scene loads.
/// </summary>
public partial class UIManager : MonoBehaviour
{
	/// <summary>
	/// 画面の種類
	/// </summary>
	public enum ViewScene
	{
		None = -1,
		Splash = 0,
		Title,
		Prologue,
		MyPage,
		CommonBackGround,
		LoginBonus,
		Battle,
		AreaSelect,
		Scenario,
		Ending,
		DeckCardEdit,
		NtDeckPage,
		NtDeckCreatePage,
		CardAllList,
		CardDestruct,
		CardSleevePurchasePage,
		ClassSkinPurchasePage,
		BuildDeckPurchasePage,
		BGModify,
		Gacha,
		Sealed,
		SealedDeckEdit,
		SealedCardPackOpen,
		TwoPick,
		Colosseum,
		RankMatch,
		Room,
		Lobby,
		Gathering,
		Guild,
		Friend,
		Mail,
		Mission,
		BeginnerMission,
		Profile,
		Ranking,
		ClassSelectionPage,
		QuestSelectionPage,
		StorySelectPage,
		LotteryPage,
		TradePage,
		BattlePass,
		ContestQuizzes,
		NtShareEventPage,
		NtActivityPanel,
		NtActivityMatch,
		NtFriendRecruitActivity,
		NtBackFlowActivity,
		OCFastCompetitionCreate,
		OCFastCompetitionRoom,
		OCFastCompetitionRoomHall,
		OCFastCompetitionWatch,
		OCFastCompetitionMatchDraw16,
		OCFastCompetitionMatchDraw16Plus,
	}

	/// <summary>
	/// マイページのメニュー (the footer's pages, in MyPageMenu's index order)
	/// </summary>
	public enum MyPageMenuSelectPage
	{
		Home = MyPageMenu.HOME_INDEX,
		Story = MyPageMenu.STORY_INDEX,
		Battle = MyPageMenu.BATTLE_INDEX,
		Arena = MyPageMenu.ARENA_INDEX,
		Craft = MyPageMenu.DECK_INDEX,
		Shop = MyPageMenu.SHOP_INDEX,
		Other = MyPageMenu.OTHER_INDEX,
	}

	/// <summary>
	/// 画面遷移の設定
	/// </summary>
	public class ChangeViewSceneParam
	{
		/// <summary>No fade: the old view goes and the new one shows in the same frame.</summary>
		public bool IsSimpleChange;
		/// <summary>The view left is destroyed instead of kept hidden.</summary>
		public bool IsDestroy_CurrentView;
		/// <summary>Every open dialog is destroyed before the change.</summary>
		public bool IsDestroy_AllDialog;
		/// <summary>Every view but the next one is hidden.</summary>
		public bool IsInactive_AllView;
		/// <summary>The change does not wait for the view to call OnReadyViewScene.</summary>
		public bool IsNotWait;

		public void NotWait()
		{
			IsNotWait = true;
		}
		public bool IsUpdateFooterMenuTexture;
		public bool IsCutCardMotion;
		public bool IsShow_CardIntroduction;
		public int MyPageMenuIndex;
		/// <summary>Seconds to wait in the dark before the views change.</summary>
		public float WaitTime = 0.1f;
		/// <summary>Runs once the screen is dark, before the old view goes.</summary>
		public Action OnBeforeChange;
		/// <summary>Runs when the old view has gone, before the next opens.</summary>
		public Action OnChange;
		/// <summary>Gets the next view's object before it opens.</summary>
		public Action<GameObject> BeforeOpening;
		/// <summary>Runs when the next view has faded in.</summary>
		public Action OnFinishChangeView;
	}

	/// <summary>Where the view prefabs are loaded from: VIEW_PREFAB_ROOT + the ViewScene's name.</summary>
	public const string VIEW_PREFAB_ROOT = "UI/ViewScene/";

	public const float IPHONEX_ENEMY_STATUST_PANEL = 80f;

	private static UIManager _instance;

	public static UIManager GetInstance()
	{
		return _instance;
	}

	public static bool IsIphoneX
	{
		get { return false; }
	}

	/// <summary>
	/// Screens narrower than 1.5:1 (4:3 tablets) get the compact layouts.
	/// </summary>
	public static bool IsBlow1_5Rate()
	{
		return (float)Screen.width / Mathf.Max(1, Screen.height) < 1.5f;
	}

	#region 画面の構成
	[SerializeField]
	private UIRoot _uiRoot;
	[SerializeField]
	private Camera _uiCamera;
	[SerializeField]
	private GameObject _viewLayerObject;
	[SerializeField]
	private GameObject _frontLayerObject;
	[SerializeField]
	private GameObject _systemLayerObject;
	[SerializeField]
	private GameObject _loadingLayerObject;
	[SerializeField]
	private FadeManager _fadeManager;
	[SerializeField]
	private GameObject _notTouchObject;
	[SerializeField]
	private GameObject _ntGreyMask;
	[SerializeField]
	private GameObject _myPageUICameraObj;

	public UIRoot UIManagerRoot { get { return _uiRoot; } }
	public UIRoot UIRootSystem { get { return _uiRoot; } }
	public Camera UIRootLoadingCamera { get { return _uiCamera; } }
	public GameObject FrontLayerObject { get { return _frontLayerObject; } }
	public GameObject SystemLayerObject { get { return _systemLayerObject; } }
	public GameObject LoadingLayerObject { get { return _loadingLayerObject; } }
	public GameObject NtGreyMask { get { return _ntGreyMask; } }
	public GameObject MyPageUICameraObj { get { return _myPageUICameraObj; } }
	public GameObject NtJumpTipsObj { get { return Resources.Load<GameObject>(ArenaPrefabs.JUMP_TIPS_PREFAB); } }

	public Camera getCamera()
	{
		return _uiCamera;
	}
	#endregion

	#region 管理クラス
	public DialogManager DialogManager { get; private set; }
	public LoadingViewManager LoadingViewManager { get; private set; }
	public ApplicationFinishManager ApplicationFinishManager { get; private set; }
	public AccountTransferHelper AccountTransferHelper { get; private set; }
	public WebViewHelper WebViewHelper { get; private set; }
	private UIAtlasManager _atlasManager;
	#endregion

	#region 状態
	public bool isBattleRecovery;
	public bool IsRoomRecovery;
	public bool isOcFastNotBattleRecovery;
	public bool isErrorProc;
	public bool isRetryProc;
	public bool isNoAvailMemory;
	public bool IsCrystalDialogExe;
	public UpdateSocialAccountTask _updateSocialAccountTask;
	public List<UILabel> m_CrystalLabelList = new List<UILabel>();

	public bool ApplicationHasFocus { get; private set; }
	#endregion

	#region 画面
	private readonly Dictionary<ViewScene, UIBase> _views = new Dictionary<ViewScene, UIBase>();
	private readonly Dictionary<ViewScene, object> _sceneParams = new Dictionary<ViewScene, object>();
	/// <summary>Scenes left, newest last, each with the param it was opened with, for going back.</summary>
	private readonly List<KeyValuePair<ViewScene, ChangeViewSceneParam>> _backScenes = new List<KeyValuePair<ViewScene, ChangeViewSceneParam>>();
	private ViewScene _currentScene = ViewScene.None;
	private ViewScene _nextScene = ViewScene.None;
	private ChangeViewSceneParam _currentParam;
	private bool _isChangingView;
	private bool _isReadyViewScene;
	private bool _isViewReported;
	private Action _onReadyFadeIn;
	private readonly List<Action> _finishChangeViewFuncs = new List<Action>();
	private int _lockCountChangeView;
	private int _forceLockCountChangeView;
	#endregion

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
		ToolboxGame.UIManager = this;
		ApplicationHasFocus = true;
		DontDestroyOnLoad(gameObject);
		UIManagerBuilder.BuildLayers(this);
		UIPrefabs.Register();

		DialogManager = new DialogManager();
		LoadingViewManager = new LoadingViewManager();
		ApplicationFinishManager = new ApplicationFinishManager();
		AccountTransferHelper = new AccountTransferHelper();
		WebViewHelper = new WebViewHelper();
		_atlasManager = new UIAtlasManager();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
			if (ToolboxGame.UIManager == this)
			{
				ToolboxGame.UIManager = null;
			}
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		ApplicationHasFocus = hasFocus;
	}

	/// <summary>
	/// The layers a built UIManager is made of; UIManagerBuilder hands them in.
	/// </summary>
	internal void SetLayers(UIRoot root, Camera camera, GameObject viewLayer, GameObject frontLayer, GameObject systemLayer,
		GameObject loadingLayer, FadeManager fade, GameObject notTouch, GameObject greyMask, GameObject myPageCamera)
	{
		_uiRoot = root;
		_uiCamera = camera;
		_viewLayerObject = viewLayer;
		_frontLayerObject = frontLayer;
		_systemLayerObject = systemLayer;
		_loadingLayerObject = loadingLayer;
		_fadeManager = fade;
		_notTouchObject = notTouch;
		_ntGreyMask = greyMask;
		_myPageUICameraObj = myPageCamera;
	}

	internal bool HasLayers
	{
		get { return _uiRoot != null && _viewLayerObject != null; }
	}

	#region 画面遷移
	public ViewScene GetCurrentScene()
	{
		return _currentScene;
	}

	/// <summary>
	/// The scene being changed to while a change runs, else the current one.
	/// </summary>
	public ViewScene GetCurrentNowSceneNt()
	{
		return _isChangingView && _nextScene != ViewScene.None ? _nextScene : _currentScene;
	}

	public bool IsCurrentScene(ViewScene scene)
	{
		return _currentScene == scene;
	}

	public UIBase GetUiBaseOfCurrentScene()
	{
		return GetUIBase(_currentScene);
	}

	public UIBase GetUIBase(ViewScene scene)
	{
		UIBase view;
		if (_views.TryGetValue(scene, out view) && view != null)
		{
			return view;
		}
		return null;
	}

	public T GetCurrentSceneParam<T>() where T : class
	{
		return GetSceneParam<T>(_currentScene);
	}

	public T GetSceneParam<T>(ViewScene scene) where T : class
	{
		object param;
		return _sceneParams.TryGetValue(scene, out param) ? param as T : null;
	}

	public void OverrideSceneParam(ViewScene scene, object sceneParam)
	{
		_sceneParams[scene] = sceneParam;
	}

	public bool IsLocked()
	{
		return _lockCountChangeView > 0 || _forceLockCountChangeView > 0;
	}

	public void Increment_LockCountChangeView()
	{
		_lockCountChangeView++;
	}

	public void Decrement_LockCountChangeView()
	{
		if (_lockCountChangeView > 0)
		{
			_lockCountChangeView--;
		}
	}

	/// <summary>
	/// A forced lock holds view changes until the forced decrement, whatever the plain count says.
	/// </summary>
	public void Force_Increment_LockCountChangeView()
	{
		_forceLockCountChangeView++;
	}

	public void Force_Decrement_LockCountChangeView()
	{
		if (_forceLockCountChangeView > 0)
		{
			_forceLockCountChangeView--;
		}
	}

	public void AddFinishChangeViewFuncNt(Action func)
	{
		if (func == null)
		{
			return;
		}
		if (!_isChangingView)
		{
			func();
			return;
		}
		_finishChangeViewFuncs.Add(func);
	}

	/// <summary>
	/// 画面遷移
	/// The current view is closed (hidden, or destroyed with IsDestroy_CurrentView), the next is
	/// made from its prefab the first time, then opened. Without IsSimpleChange the screen fades
	/// to black first, and back in when the next view calls OnReadyViewScene.
	/// </summary>
	public void ChangeViewScene(ViewScene scene, ChangeViewSceneParam param = null, object sceneParam = null)
	{
		if (scene == ViewScene.None)
		{
			return;
		}
		if (param == null)
		{
			param = new ChangeViewSceneParam();
		}
		// A room left for another screen (not its battle) is closed or left first, once the player agrees.
		Wizard.RoomMatch.RoomRoot room = _currentScene == ViewScene.Room && scene != ViewScene.Room && scene != ViewScene.Battle
			&& Wizard.RoomMatch.RoomBase.IsConnectControllerActive() ? GetUIBase(ViewScene.Room) as Wizard.RoomMatch.RoomRoot : null;
		if (room != null)
		{
			room.CreateChangeSceneDialog(scene, param);
			return;
		}
		if (sceneParam != null)
		{
			_sceneParams[scene] = sceneParam;
		}
		StartCoroutine(ChangeViewSceneRoutine(scene, param));
	}

	private IEnumerator ChangeViewSceneRoutine(ViewScene scene, ChangeViewSceneParam param)
	{
		// A simple change begins on the next frame, once its caller has taken the lock that holds its end.
		if (param.IsSimpleChange)
		{
			yield return null;
		}
		// A change asked for while another runs waits its turn.
		while (_isChangingView)
		{
			yield return null;
		}
		_isChangingView = true;
		_nextScene = scene;
		_isReadyViewScene = false;
		_isViewReported = false;

		if (!param.IsSimpleChange)
		{
			bool faded = false;
			CreatFadeClose(() => faded = true);
			while (!faded)
			{
				yield return null;
			}
		}
		if (param.WaitTime > 0f && !param.IsSimpleChange)
		{
			yield return new WaitForSeconds(param.WaitTime);
		}
		if (param.OnBeforeChange != null)
		{
			param.OnBeforeChange();
		}
		if (param.IsDestroy_AllDialog)
		{
			dialogAllClear();
		}

		ViewScene prevScene = _currentScene;
		UIBase prevView = GetUIBase(prevScene);
		if (prevView != null && prevScene != scene)
		{
			PushBackScene(prevScene, _currentParam);
			prevView.Close();
			// The room's view gives up its room when closed (RoomRoot.onClose), and take two's class choice
			// the gathering's view and the offline tournaments' watch page are set up only once (onFirstStart):
			// all are made anew when next opened.
			if (param.IsDestroy_CurrentView || prevScene == ViewScene.Room || prevScene == ViewScene.TwoPick || prevScene == ViewScene.Gathering
				|| prevScene == ViewScene.OCFastCompetitionWatch)
			{
				DestroyView(prevScene);
			}
		}
		else if (prevView != null && scene == ViewScene.Gathering)
		{
			// The gathering's view sets itself up as it first starts (its entry or its joined view):
			// changed to itself, as a gathering is entered or made, it is made anew.
			prevView.Close();
			DestroyView(prevScene);
		}
		if (param.IsInactive_AllView)
		{
			OffViewAllOutside(scene);
		}
		if (param.OnChange != null)
		{
			param.OnChange();
		}

		_currentScene = scene;
		_currentParam = param;
		// The next scene's atlases load; its views take them once loaded (UIBase.assetSetting).
		_atlasManager.LoadCurrentScene();
		UIBase view = GetUIBase(scene);
		if (view == null)
		{
			view = CreateView(scene);
		}
		if (view != null)
		{
			view.gameObject.SetActive(true);
			// what the view's first start reads (the prologue's class character, the area select's mode) is set before it
			if (param.BeforeOpening != null)
			{
				param.BeforeOpening(view.gameObject);
			}
			if (!view.IsFirstStarted)
			{
				view.FirstStart(scene);
			}
			ShowFooterMenu(view.IsShowFooterMenu);
			if (param.IsUpdateFooterMenuTexture)
			{
				UpdateFooterMenuTexture(scene);
			}
			view.Open();
			if (scene == ViewScene.MyPage)
			{
				StartCoroutine(MyPageMenu.OnMyPageOpen(this, param));
			}
		}

		// A simple change, or one that does not wait, shows the view at once; any other waits
		// for the view to say it is ready.
		if (param.IsSimpleChange || param.IsNotWait || view == null)
		{
			_isReadyViewScene = true;
			if (!param.IsSimpleChange)
			{
				CreatFadeOpen(null);
			}
		}
		while (!_isReadyViewScene)
		{
			yield return null;
		}
		while (isFading())
		{
			yield return null;
		}

		_isChangingView = false;
		_nextScene = ViewScene.None;
		// What the view still loads (its music, its cards) holds the change's end, while the
		// locks count; a change asked for meanwhile goes ahead and takes the end over.
		while (IsLocked() && _currentScene == scene)
		{
			yield return null;
		}
		if (_currentScene != scene)
		{
			yield break;
		}
		if (param.OnFinishChangeView != null)
		{
			param.OnFinishChangeView();
		}
		List<Action> funcs = new List<Action>(_finishChangeViewFuncs);
		_finishChangeViewFuncs.Clear();
		foreach (Action func in funcs)
		{
			func();
		}
	}

	/// <summary>
	/// Called by a view when it is ready to be seen: the fade opens, and the change ends.
	/// </summary>
	public void OnReadyViewScene(bool isFadeOpen = true, Action onReady = null, Action onFinishFadeIn = null)
	{
		if (onReady != null)
		{
			onReady();
		}
		_isReadyViewScene = true;
		// A simple change shows its view at once; the lock its caller took after asking for it
		// (NextSceneSwitcher) holds the change's end until the view is ready.
		if (_currentParam != null && _currentParam.IsSimpleChange && !_isViewReported)
		{
			Force_Decrement_LockCountChangeView();
		}
		_isViewReported = true;
		if (isFadeOpen)
		{
			CreatFadeOpen(onFinishFadeIn);
		}
		else if (onFinishFadeIn != null)
		{
			onFinishFadeIn();
		}
	}

	private void PushBackScene(ViewScene scene, ChangeViewSceneParam param)
	{
		if (scene == ViewScene.None || scene == ViewScene.Splash || scene == ViewScene.Title)
		{
			return;
		}
		_backScenes.RemoveAll(p => p.Key == scene);
		_backScenes.Add(new KeyValuePair<ViewScene, ChangeViewSceneParam>(scene, param));
	}

	/// <summary>
	/// The scene to go back to, newest first; MyPage when there is none.
	/// </summary>
	public ViewScene GetBackScene()
	{
		return _backScenes.Count > 0 ? _backScenes[_backScenes.Count - 1].Key : ViewScene.MyPage;
	}

	public void setBackScene(ViewScene scene, ChangeViewSceneParam param = null)
	{
		PushBackScene(scene, param);
	}

	/// <summary>
	/// Goes to the scene left last, dropping it from the history.
	/// </summary>
	public void BackViewScene()
	{
		ViewScene scene = ViewScene.MyPage;
		ChangeViewSceneParam param = null;
		if (_backScenes.Count > 0)
		{
			scene = _backScenes[_backScenes.Count - 1].Key;
			param = _backScenes[_backScenes.Count - 1].Value;
			_backScenes.RemoveAt(_backScenes.Count - 1);
		}
		ChangeViewScene(scene, param);
	}

	public void RemoveNowSceneBackButtonParameter()
	{
		_backScenes.RemoveAll(p => p.Key == _currentScene);
	}

	public UIBase CreateView(ViewScene scene)
	{
		GameObject prefab = Resources.Load<GameObject>(VIEW_PREFAB_ROOT + scene.ToString());
		if (prefab == null)
		{
			Debug.LogError("UIManager: no view prefab for " + scene);
			return null;
		}
		GameObject obj = NGUITools.AddChild(_viewLayerObject, prefab);
		obj.name = scene.ToString();
		UIBase view = obj.GetComponent<UIBase>();
		if (view == null)
		{
			Debug.LogError("UIManager: view prefab without UIBase: " + scene);
			Destroy(obj);
			return null;
		}
		_views[scene] = view;
		return view;
	}

	/// <summary>
	/// Makes the view at a prefab path under the view layer, outside the ViewScene list; its
	/// screen script, if it has one, is started as a screen's is.
	/// </summary>
	public GameObject ViewOpen(string path)
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			return null;
		}
		GameObject view = NGUITools.AddChild(_viewLayerObject, prefab);
		UIBase ui = view.GetComponent<UIBase>();
		if (ui != null && !ui.IsFirstStarted)
		{
			ui.FirstStart(ViewScene.None);
		}
		return view;
	}

	public void DestroyView(ViewScene scene)
	{
		UIBase view;
		if (!_views.TryGetValue(scene, out view))
		{
			return;
		}
		_views.Remove(scene);
		if (view != null)
		{
			if (scene == _currentScene && view.IsOpened)
			{
				view.Close();
			}
			Destroy(view.gameObject);
		}
		if (_atlasManager != null)
		{
			_atlasManager.OnDestroyView(scene);
		}
	}

	public void DestroyViewAll()
	{
		foreach (ViewScene scene in _views.Keys.ToList())
		{
			DestroyView(scene);
		}
		_backScenes.Clear();
		_currentScene = ViewScene.None;
	}

	/// <summary>
	/// Hides a view without destroying it.
	/// </summary>
	public void OffView(ViewScene scene)
	{
		UIBase view = GetUIBase(scene);
		if (view == null)
		{
			return;
		}
		if (view.IsOpened)
		{
			view.Close();
		}
		view.gameObject.SetActive(false);
	}

	public void OffViewAll()
	{
		foreach (ViewScene scene in _views.Keys.ToList())
		{
			OffView(scene);
		}
	}

	public void OffViewAllOutside(ViewScene keepScene)
	{
		foreach (ViewScene scene in _views.Keys.ToList())
		{
			if (scene != keepScene)
			{
				OffView(scene);
			}
		}
	}
	#endregion

	#region 終了
	public static void ApplicationQuit()
	{
		ApplicationFinishManager.ApplicationQuit();
	}

	private void Update()
	{
		if (ApplicationFinishManager != null)
		{
			ApplicationFinishManager.HandleEscapeDialog();
		}
	}

	/// <summary>
	/// Sent by the error dialogs' buttons (SetReturnMsg): starts the game again from the top.
	/// </summary>
	public void CommonResetGame()
	{
		isErrorProc = false;
		SoftwareReset.exec();
	}

	/// <summary>
	/// Sent by the error dialogs' retry button.
	/// </summary>
	public void CommonRetry()
	{
		isRetryProc = true;
	}

	public bool IsQuitDialog()
	{
		return ApplicationFinishManager != null && ApplicationFinishManager.IsQuitDialog();
	}
	#endregion
}
