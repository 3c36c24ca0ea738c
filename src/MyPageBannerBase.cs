/*
 * Runs a home-screen banner strip whose subclasses implement CreateBannerImage, which fills
 * _bannerList with BannerInfo entries parsed from JSON and builds the image objects.
 * CreateMyPageBanner runs that work on the UIManager's coroutine runner. When it finishes,
 * CreateBanner marks creation ended and applies any visibility that was requested through
 * SetActive in the meantime. LoadBannerImage queues downloads for textures that are not already
 * cached. InitializeEventHandler gives each banner object its texture and a click handler chosen
 * by the banner's Click string, with SceneChangeBySetting as the static fallback router. Many
 * routes do nothing while isFirsTips reports the first-guide flag.
 */
using Cute;
using static Cute.Toolbox;
using LitJson;
using Zenvalor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Wizard;
using Wizard.Battle;
using Wizard.ColosseumData;
using Wizard.Lottery;
using Wizard.TourDataManager;
using Object = UnityEngine.Object;

public abstract class MyPageBannerBase : MonoBehaviour {
  /// <summary>
  /// One banner entry: Click selects what a tap does and Status is that action's argument, such as
  /// a URL, an id or a page number.
  /// </summary>
  public class BannerInfo {
    public string ImageName;

    public string Click;

    public string Status;

    public List<string> ImagePaths;

    /// <summary>
    /// Becomes true only when has_reward is 1.
    /// </summary>
    public bool NeedBadge = false;

    public string ImageUrl;
    public string WebSiteUrl;
    public GameObject BannerGameObject {
      get;
      set;
    }

    /// <summary>
    /// Defaults to 5 and is replaced only when change_time is present, narrowed from double to
    /// float.
    /// </summary>
    public float _changeTime = 5;

    /// <summary>
    /// Two entries are equal when ImageName, Click, Status, _changeTime and NeedBadge match.
    /// ImagePaths, the URLs and BannerGameObject are not compared, and a null argument or one of
    /// another runtime type gives false.
    /// </summary>
    public override bool Equals(object obj) {
      if (obj == null || GetType() != obj.GetType()) {
        return false;
      }
      var that = obj as BannerInfo;
      if (ImageName == that.ImageName &&
          Click == that.Click &&
          Status == that.Status &&
          _changeTime == that._changeTime &&
          NeedBadge == that.NeedBadge) {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Hashes only strings that Equals also compares, so equal entries hash alike. All three must
    /// be non-null, as Parse leaves them, or this throws.
    /// </summary>
    public override int GetHashCode() {
      return ImageName.GetHashCode() ^ Click.GetHashCode() ^ Status.GetHashCode();
    }

    public void Parse(JsonData json) {
      // These three keys are read without a presence check, unlike the optional keys below.
      ImageName = json["image_name"].ToString();
      Click = json["click"].ToString();
      Status = json["status"].ToString();
      // ImagePaths is assigned only for a present, non-null, non-empty list, so on a fresh entry
      // it otherwise stays null, which OnClickDialogInfo treats as nothing to show.
      if (json.Keys.Contains("image_paths")) {
        if (json["image_paths"] != null && json["image_paths"].Count != 0) {
          ImagePaths = new List<string>();
          JsonData path = json["image_paths"];
          for (int i = 0; i < path.Count; i++) {
            ImagePaths.Add(path[i].ToString());
          }
        }
      }

      if (json.Keys.Contains("change_time")) {
        _changeTime = (float)json["change_time"].ToDouble();
      }

      if (json.Keys.Contains("has_reward")) {
        // For example, 1 gives true, and 0 or 2 gives false.
        NeedBadge = json["has_reward"].ToInt() == 1;
      }
    }
  }

  [SerializeField]
  private BannerDialog _prefabDialogMypageBanner;

  [SerializeField]
  private GameObject _deckIntroductionPrefab;

  [SerializeField]
  protected GameObject _bannerImagePrefab;

  /// <summary>
  /// Filled by the subclass. Null or empty means the banner is disabled.
  /// </summary>
  protected List<BannerInfo> _bannerList;

  /// <summary>
  /// Created in Start and released as an asset group in OnDestroy when non-empty.
  /// </summary>
  private List<string> _loadAssetList;

  /// <summary>
  /// Set once CreateBannerImage completes. From then on SetActive applies visibility immediately
  /// instead of only recording it.
  /// </summary>
  private bool _isCreateEnd = false;
  /// <summary>
  /// Guards CreateMyPageBanner so that it starts creation at most once.
  /// </summary>
  protected bool _isCreate;

  /// <summary>
  /// The coroutine runs on UIManager, so this handle is needed to stop it there. It is cleared when
  /// the run completes.
  /// </summary>
  private Coroutine _createCoroutine;

  /// <summary>
  /// Called, when set, before any deck introduction opens.
  /// </summary>
  public Action hideSimpleCardDetailFun;

  public bool IsCreateEnd { get { return _isCreateEnd; } }

  /// <summary>
  /// While true, Show and Hide ignore calls unless their argument forces them through.
  /// </summary>
  public bool _isFirstTips { private get; set; }
  private const int BANNER_IMAGE_DEPTH = 5;

  protected abstract IEnumerator CreateBannerImage();

  /// <summary>
  /// Needs a non-empty _bannerList and a tutorial step of at least 100; for example, step 99 gives
  /// false even with banners loaded.
  /// </summary>
  public bool IsEnableBanner {
    get {
      if (_bannerList == null || _bannerList.Count == 0) {
        return false;
      }

      if (Wizard.Data.Load.data._userTutorial.tutorial_step < 100) {
        return false;
      }

      return true;
    }
  }

  /// <summary>
  /// Later calls do nothing, even after creation has finished. ForceCreateMyPageBanner is the way
  /// to rebuild.
  /// </summary>
  public void CreateMyPageBanner() {
    if (_isCreate == false) {
      _createCoroutine = UIManager.GetInstance().StartCoroutine(CreateBanner());
      _isCreate = true;
    }
  }

  /// <summary>
  /// Restarts creation regardless of _isCreate, and leaves that flag unchanged.
  /// </summary>
  public void ForceCreateMyPageBanner() {
    // The creation coroutine runs on the UIManager, so it has to be stopped there as well.
    if (_createCoroutine != null) {
      UIManager.GetInstance().StopCoroutine(_createCoroutine);
    }
    _createCoroutine = UIManager.GetInstance().StartCoroutine(CreateBanner());
  }

  /// <summary>
  /// Waits for the subclass's CreateBannerImage to finish. The end flag is set before the enable
  /// check, so a later SetActive applies at once even when the banner turns out to be disabled.
  /// </summary>
  private IEnumerator CreateBanner() {
    yield return CreateBannerImage();

    _isCreateEnd = true;
    _createCoroutine = null;
    if (!IsEnableBanner) {
      yield break;
    }

    if (_bannerList.Count > 0) {
      // Replays the last visibility requested through SetActive while creation was running.
      SetActive(_isActive);
    }
  }

  private void Start() {
    _loadAssetList = new List<string>();
  }

  /// <summary>
  /// Visibility also depends on CanShowBanner, which checks the global MyPage banner list rather
  /// than _bannerList.
  /// </summary>
  public void Show(bool isNeglectFirstTips = false) {
    if (_isFirstTips && !isNeglectFirstTips) {
      return;
    }

    if (CanShowBanner()) {
      gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Unlike Show, this hides without checking whether any banners exist.
  /// </summary>
  public void Hide(bool isNeglectFirstTips = false) {
    if (_isFirstTips && !isNeglectFirstTips) {
      return;
    }

    gameObject.SetActive(false);
  }

  /// <summary>
  /// Pending visibility, true by default, so a banner with no SetActive call before creation ends
  /// is shown.
  /// </summary>
  private bool _isActive = true;

  /// <summary>
  /// Before creation ends this only records the request. Afterwards it applies it, but a disabled
  /// banner is forced hidden and recorded as false; for example, SetActive(true) with an empty list
  /// leaves the object inactive and _isActive false.
  /// </summary>
  public void SetActive(bool inActive) {
    _isActive = inActive;
    if (_isCreateEnd) {
      if (!IsEnableBanner) {
        gameObject.SetActive(false);
        _isActive = false;
      }
      else {
        gameObject.SetActive(inActive);
        _isActive = inActive;
      }
    }
    else {
      _isActive = inActive;
    }
  }

  /// <summary>
  /// Starts downloads without waiting on them. The cache key is the text after the last '/', so
  /// "a/b/c.png" is checked as "c.png", while the full name is handed to DownloadTexture. With no
  /// '/', LastIndexOf gives -1 and the whole name is used.
  /// </summary>
  protected IEnumerator LoadBannerImage() {
    if (!IsEnableBanner) {
      yield break;
    }

    for (int i = 0; i < _bannerList.Count; i++) {
      string imageName = _bannerList[i].ImageName.Substring(_bannerList[i].ImageName.LastIndexOf("/") + 1);
      if (!NtBannerTextureHelper.instance.ContainTexture(imageName)) {
        NtBannerTextureHelper.instance.DownloadTexture(_bannerList[i].ImageName);
      }
    }
  }

  /// <summary>
  /// Maps a click string to an action, with status as its argument. An unmatched string falls to
  /// SceneTransition and is ignored when no transition data exists for it.
  /// </summary>
  public static void SceneChangeBySetting(string click, string status) {
    if (click == "announce") {
      if (isFirsTips()) {
        return;
      }
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      UIManager.GetInstance().WebViewHelper.OpenAnnounceWebView(status);
    }
    else if (click == "crystal") {
      if (isFirsTips()) {
        return;
      }
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      BuyCrystal.CreateBuyCrystal(false, status);
    }
    else if (click == "colosseum") {
      if (isFirsTips()) {
        return;
      }
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      OpenColosseumRound();
    }
    else if (click == "dialog_text") {
      OnClickDialogText(status);
    }
    else if (click == "lottery") {
      // int.Parse throws when status is not numeric.
      OnClickIncentiveCampaign(int.Parse(status));
    }
    else if (click == "beginner_mission") {
      OnClickBeginnerMission();
    }
    else if (click == "webview") {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      string url = status;
      // Status is passed unchanged as the page identifier.
      UIManager.GetInstance().WebViewHelper.OpenWebviewWithPageId(url, false);
    }
    else if (click == "webview_limited") {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      string url = status;
      UIManager.GetInstance().WebViewHelper.OpenWebViewDirectly(url, true);
    }
    else if (click == "special_crystal") {
      OnClickLegendCrystal(status);
    }
    else if (click == "battle_pass_buy") {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      BattlePassPurchaseDialog.Create(null);
    }
    else if (click == "battlepass") {
      if (isFirsTips()) {
        return;
      }
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      UIManager.GetInstance().ChangeViewScene(
            UIManager.ViewScene.BattlePass);
    }
    else if (click == "nt_bg_modify") {
      if (isFirsTips()) {
        return;
      }
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      UIManager.GetInstance().ChangeViewScene(
              UIManager.ViewScene.BGModify);
    }
    else if (click == "browser") {
      OnClickOpenBrowser(status);
    }
    else if (click == "data_link") {
      MyPageOtherButtons.CreateDataLinkDialog();
    }
    else if (click == "account_link") {
      MyPageOtherButtons.CreateDialogAccountLink(null);
    }
    else if (click == "mypage_battle") {
      if (MyPageMenu.Instance != null) {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Switches to menu index 2, and only when a MyPageMenu instance exists.
        MyPageMenu.Instance.ChangeMenu(2);
      }
    }
    else {
      // A non-numeric status leaves the destination's Status at whatever the constructor set.
      if (SceneTransition.TransitionData.HasTransitionData(click)) {
        SceneTransition.TransitionData destination = new SceneTransition.TransitionData(click);
        int isTwoPickTemp;
        if (int.TryParse(status, out isTwoPickTemp))
        {
          destination.Status = isTwoPickTemp;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        SceneTransition.ChangeScene(destination);
      }
    }
  }

  /// <summary>
  /// Shows a confirmation dialog, and the URL opens only when its first button is pressed.
  /// </summary>
  private static void OnClickOpenBrowser(string url) {
    var dialog = UIManager.GetInstance().CreateDialogClose(false);
    var systemText = Data.SystemText;
    dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
    dialog.SetButtonText(
        systemText.Get("Dia_Web_001_Button"),
        systemText.Get("Common_0005"),
        null, null);
    dialog.SetText(systemText.Get("Common_0208"));
    dialog.onPushButton1 = () => {
      Application.OpenURL(url);
    };
  }

  /// <summary>
  /// Assigns a texture only when go.name parses to an index below _bannerList.Count; for example,
  /// "2" with three banners gets one, and a non-numeric name keeps its current texture. Click
  /// values are tested in order, so any value with transition data is handled by the
  /// SceneTransition branch before the later named branches are reached.
  /// </summary>
  protected void InitializeEventHandler(GameObject go, BannerInfo bannerInfo) {
    UITexture texture = go.GetComponent<UITexture>();
    int name;
    if (int.TryParse(go.name, out name) && name < _bannerList.Count) {
      // Uses the last path segment as the texture key, matching the key LoadBannerImage caches
      // under.
      string[] names = bannerInfo.ImageName.Split('/');
      string nameBuf;
      if (names.Length > 1) {
        nameBuf = names[names.Length - 1];
      }
      else {
        nameBuf = bannerInfo.ImageName;
      }
      Texture2D loadTextureBuf = NtBannerTextureHelper.instance.GetImage(nameBuf);
      texture.mainTexture = loadTextureBuf;
    }

    // Depth is set whether or not a texture was assigned.
    texture.depth = BANNER_IMAGE_DEPTH;

    string click = bannerInfo.Click;
    if (click == "url_website") {
      UIEventListener.Get(go).onClick = (gameObject) => {
        if (isFirsTips()) {
          return;
        }
        // Status is the page address here.
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(bannerInfo.Status);
      };
    }
    else if (click == "gm_url") {
      UIEventListener.Get(go).onClick = (gameObject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        string url = bannerInfo.Status;
        // An empty Status opens the default page.
        if (string.IsNullOrEmpty(url)) {
          GMSDK.instance.OpenGMPage();
        }
        else {
          GMSDK.instance.OpenGMPage(url);
        }
      };
    }
    else if (click == "gm_param") {
      UIEventListener.Get(go).onClick = (gameObject) => {
        if (isFirsTips())
        {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Status is split on '&'. A part equal to a paramKey name is replaced by its callback's
        // result, and every part but the last gets ',' appended; for example, "game_uid&x" becomes
        // "game_uid=<id>," and "x". An empty Status yields a single empty part and opens the
        // default page.
        string[] param = bannerInfo.Status.Split('&');

        for (int i = 0; i < param.Length; i++) {
          foreach (var key in paramKey) {
            if (param[i] == key.keyName) {
              param[i] = key.callback();
              break;
            }
          }

          if (i + 1 < param.Length) {
            param[i] += ",";
          }
        }

        if (string.IsNullOrEmpty(param[0])) {
          GMSDK.instance.OpenGMPage();
        }
        else {
          GMSDK.instance.OpenGMPageByParam(param);
        }
      };
    }
    else if (SceneTransition.TransitionData.HasTransitionData(click)) {
      // The transition and its Status are fixed when the handler is set up, not on each click.
      SceneTransition.TransitionData transition = new SceneTransition.TransitionData(click);
      int status;
      if (Int32.TryParse(bannerInfo.Status, out status)) {
        transition.Status = status;
      }
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        SceneTransition.ChangeScene(transition);
      };
    }
    else if (click == "nt_scene") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        int status;
        // A non-numeric Status makes the click do nothing, not even play the sound.
        if (Int32.TryParse(bannerInfo.Status, out status)) {
          JumpMgr.GetInstance().Jump(status);
        }
      };
    }
    else if (click == "ntshare_event") {
      UIEventListener.Get(go).onClick = (gameObject) => {
        if (isFirsTips()) {
          return;
        }
        NtShareEventPage.ShowShareEventPage();
      };
    }
    else if (click == "dialog_info") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        // This handler and the next leave the first-guide check to the methods they call.
        OnClickDialogInfo(bannerInfo);
      };
    }
    else if (click == "dialog") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        OnClickDialog(bannerInfo);
      };
    }
    else if (click == "deck_intro_tutorial") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (hideSimpleCardDetailFun != null) {
          hideSimpleCardDetailFun();
        }
        // Passes -1 in place of a deck id parsed from Status.
        DeckIntroduction.Create(_deckIntroductionPrefab,
            MyPageMenu.Instance.HomeMenu.ContentsRoot,
            -1,
            Format.Rotation,
            true);
      };
    }
    else if (click == "deck_intro_rotation") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (hideSimpleCardDetailFun != null) {
          hideSimpleCardDetailFun();
        }
        OnClickDeckIntroduction(bannerInfo.Status, Format.Rotation);
      };
    }
    else if (click == "deck_intro_unlimited") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (hideSimpleCardDetailFun != null) {
          hideSimpleCardDetailFun();
        }
        OnClickDeckIntroduction(bannerInfo.Status, Format.Unlimited);
      };
    }
    else if (click == "nt_cheer_activity") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(
            UIManager.ViewScene.NtActivityPanel);
      };
    }
    else if (click == "nt_offlinefast_watch") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(
            UIManager.ViewScene.OCFastCompetitionWatch);
      };
    }
    else if (click == "nt_friendrecruit_activity") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(
            UIManager.ViewScene.NtFriendRecruitActivity);
      };
    }
    else if (click == "contest_quizzes") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips())
        {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        if (OpenFlagMgr.IsEnabled(OpenFlagType.CONTEST_QUIZZES_FLAG))
        {
          UIManager.GetInstance().ChangeViewScene(
             UIManager.ViewScene.ContestQuizzes);
        }
        else
        {
          Wizard.ErrorDialog.Dialog.Create(Wizard.ErrorDialog.ID.ErrorMessage_99950);
        }
      };
    }
    else if (click == "competition_schedule") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // After the view change finishes, this view index is applied, provided the watch UI exists
        // and the schedule flag is on.
        int scheduleView = 1;
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.OnFinishChangeView = () => {
          OCFastCompetitionWatchUI ui = 
            UnityEngine.GameObject.FindObjectOfType<OCFastCompetitionWatchUI>();
          if (ui != null && OpenFlagMgr.IsEnabled(OpenFlagType.COMPETITION_SCHEDULE_FLAG)) {
            ui.ChangeView(scheduleView);
          }
        };
        UIManager.GetInstance().ChangeViewScene(
            UIManager.ViewScene.OCFastCompetitionWatch, param);
      };
    }
    else if (click == "nt_consume") {
      UIEventListener.Get(go).onClick = (gameobject) => {
        if (isFirsTips()) {
          return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // After the crystal purchase screen opens, it switches to the consume tab only when
        // consume info is present.
        UIManager.GetInstance().CreateCystalBuy(true, 
          () =>
          {
            if (NtShopCrystalBuy.GetInstance().consumeRewardTask.consumeInfo != null)
            {
              NtShopCrystalBuy.GetInstance().onClickSwitchTab(NtShopCrystalBuy.GetInstance().BtnConsume);
            }
          });
      };
    }
    else {
      UIEventListener.Get(go).onClick = (gameobject) => {
        // Any click value not matched above goes through the static router.
        SceneChangeBySetting(click, bannerInfo.Status);
      };
    }
  }

  private static void OpenColosseumRound() {
      // Fetches colosseum entry info, and a successful connect routes the player through
      // ColosseumEntryInfoConnectSuccess.
      ColosseumEntryInfoTask task = new ColosseumEntryInfoTask();
      UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(
          task,
          ColosseumEntryInfoConnectSuccess,
          null,
          null,
          true,
          false,
          true,
          true)
      );
  }

  private static void ColosseumEntryInfoConnectSuccess(NetworkTask.ResultCode error) {
    // Goes straight to the colosseum scene when already joined under the two-pick rule, or when
    // joined with a deck entered under the other rules. Otherwise it opens the colosseum entry
    // flow in menu 3.
    bool isSkip = false;
    if (Wizard.Data.ArenaData.ColosseumData.IsTwoPickRule)
    {
      if (Wizard.Data.ArenaData.ColosseumData.isJoin)
      {
        isSkip = true;
      }
    } else
    {
      if (Wizard.Data.ArenaData.ColosseumData.isJoin
      && Wizard.Data.ArenaData.ColosseumData.IsDeckEntry)
      {
        isSkip = true;
      }
    }
    
    if (isSkip) {
      ChangeScene(UIManager.ViewScene.Colosseum);
    }
    else {
      MyPageMenu.Instance.GoToColosseum(false);
      MyPageMenu.Instance.ChangeMenu(3, true);
    }
  }

  private void OnClickDeckIntroduction(string status, Format format) {
    if (isFirsTips()) {
      return;
    }
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    // int.Parse throws on a non-numeric Status.
    int deckId = int.Parse(status);
    DeckIntroduction.Create(_deckIntroductionPrefab,
        MyPageMenu.Instance.HomeMenu.ContentsRoot,
        deckId,
        format);
  }

  private static void OnClickIncentiveCampaign(int no) {
    if (isFirsTips()) {
      return;
    }
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    // Status, already parsed as a number, selects the lottery page.
    LotteryPage.ChangeSceneLotteryPage(no);
  }

  private static void OnClickBeginnerMission() {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    // Goes through ChangeScene, so it works even during a battle.
    ChangeScene(UIManager.ViewScene.BeginnerMission);
  }

  private static void ChangeScene(UIManager.ViewScene scene) {
    // During a battle the target scene is handed to BattleEnd instead of being switched to
    // directly.
    if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle) {
      GameMgr.GetIns().GetBattleCtrl().BattleEnd(scene);
    }
    else {
      UIManager.GetInstance().ChangeViewScene(scene);
    }
  }

  /// <summary>
  /// Loads every ImagePaths asset as a group before building the dialog, and frees that group when
  /// the dialog closes. ImagePaths is only set when the server sent a non-empty list, so a banner
  /// without one has no images to show and opens nothing.
  /// </summary>
  private void OnClickDialogInfo(BannerInfo bannerInfo) {
    if (isFirsTips() || bannerInfo.ImagePaths == null) {
      return;
    }
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    List<string> listBannerName = bannerInfo.ImagePaths;
    List<string> listImagePaths = new List<string>();

    for (int i = 0; i < listBannerName.Count; i++) {
      listImagePaths.Add(Toolbox.ResourcesManager.GetAssetTypePath(listBannerName[i], Cute.ResourcesManager.AssetLoadPathType.UiDownLoadInfo));
    }
    Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(listImagePaths, () => {
      DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
      dialog.SetSize(DialogBase.Size.M);
      dialog.SetTitleLabel(Data.SystemText.Get("Common_0036"));
      dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
      dialog.SetPanelDepth(0);
      dialog.OnClose += () => {
        Toolbox.ResourcesManager.RemoveAssetGroup(listImagePaths);
      };
      BannerDialog banner = Instantiate(_prefabDialogMypageBanner);
      dialog.SetObj(banner.gameObject);
      List<Texture> listTexture = new List<Texture>();
      for (int i = 0; i < listBannerName.Count; i++) {
        listTexture.Add(Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(listBannerName[i], Cute.ResourcesManager.AssetLoadPathType.UiDownLoadInfo, true), true) as Texture);
      }
      banner.Init(listTexture, null, dialog);
    }, true);
  }

  /// <summary>
  /// Status is the vote id. After the vote data arrives, a player who has already voted sees the
  /// post-vote text. Otherwise a list of buttons is built, one per vote_target_list entry.
  /// </summary>
  private void OnClickDialog(BannerInfo bannerInfo) {
    if (isFirsTips()) {
      return;
    }

    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    VoteDataTask voteData = new VoteDataTask();
    int voteId = int.Parse(bannerInfo.Status);
    voteData.SetParameter(voteId);
    StartCoroutine(Toolbox.NetworkManager.Connect(voteData, (r) => {
      DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
      dialog.SetSize(DialogBase.Size.M);
      dialog.SetTitleLabel(Data.VoteInfo.title_text);
      dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
      dialog.SetFadeButtonEnabled(true);

      if (Data.VoteInfo.is_vote) {
        dialog.SetText(string.Format(Data.VoteInfo.after_content_text, Data.VoteInfo.vote_name));
      }
      else {
        GameMgr.GetIns().GetPrefabMgr().Load("UI/layoutParts/Dialog/DialogWinnerPost");
        GameObject postDialog = GameMgr.GetIns().GetPrefabMgr().Get("UI/layoutParts/Dialog/DialogWinnerPost");
        // The button template comes from the loaded prefab and is cloned once per vote target
        // below.
        GameObject destCardObject = postDialog.GetComponent<NguiObjs>().objs[1];

        // Closes the vote dialog and opens a message dialog after a vote is sent.
        Action OnFinishPost = delegate {
          dialog.Close();
          DialogBase messageDialog = UIManager.GetInstance().CreateDialogClose(false);
          messageDialog.SetSize(DialogBase.Size.S);
          messageDialog.SetPanelDepth(0);
          messageDialog.SetTitleLabel(Data.VoteInfo.title_text);
          messageDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
          messageDialog.SetFadeButtonEnabled(true);
          messageDialog.SetText(Data.SystemText.Get("Dia_Vote_002"));
        };

        postDialog = NGUITools.AddChild(dialog.gameObject, postDialog);
        NguiObjs nguis = postDialog.GetComponent<NguiObjs>();
        GameObject postListRoot = nguis.objs[0];
        nguis.labels[0].text = Data.VoteInfo.before_content_text;

        foreach (var post in Data.VoteInfo.vote_target_list) {
          var postButton = Instantiate(destCardObject);
          var buttonNoguis = postButton.GetComponent<NguiObjs>();

          postButton.transform.parent = postListRoot.transform;
          postButton.transform.localScale = destCardObject.transform.localScale;
          // The entry key is kept in the name so OnSelectPost can parse the target id back out.
          postButton.name = post.Key.ToString();
          buttonNoguis.labels[0].text = post.Value;
          postButton.gameObject.SetActive(true);
          buttonNoguis.buttons[0].onClick.Add(new EventDelegate(() => {
            OnSelectPost(voteId, postButton, OnFinishPost);
          }));
        }

        // Runs after every button has been added, so the scroll view measures the full list.
        postListRoot.GetComponent<UIScrollView>().ResetPosition();
      }
    }));
  }

  /// <summary>
  /// Only the "zenvalor" status fills in a title, text and button action. Any other status still
  /// gets the dialog with only its layout and size set.
  /// </summary>
  private static void OnClickDialogText(string status) {
    if (isFirsTips()) {
      return;
    }

    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    SystemText sysText = Data.SystemText;
    DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    dialog.SetSize(DialogBase.Size.XL);
    if (status == "zenvalor") {
      dialog.SetTitleLabel(sysText.Get("Account_0111"));
      dialog.SetText(sysText.Get("Account_0112"));
      // The first button starts the translate task, and ShowRebind runs only when the manager
      // reports isTranslate.
      dialog.onPushButton1 = () => {
        GetDataTranslateTask dataTranslateTask = new GetDataTranslateTask();
        UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(dataTranslateTask, (NetworkTask.ResultCode r) => {
          NtDataTranslateManager manager = NtDataTranslateManager.GetInstance();
          if (manager.isTranslate) {
            manager.ShowRebind();
          }
        }
            ));
      };
      dialog.SetOnClickUrl();
    }
  }

  /// <summary>
  /// Status is not used here.
  /// </summary>
  private static void OnClickLegendCrystal(string status) {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    BuyCrystal.CreateLegendCrystalDialog(null);
  }

  /// <summary>
  /// Confirms one vote target. The id is parsed from the button name, so the name must be an
  /// integer key of vote_target_list; for example, "12" looks up entry 12. OK sends VoteTask and
  /// runs the callback on completion without checking r.
  /// </summary>
  private void OnSelectPost(int voteId, GameObject cardObject, Action callback) {
    int voteTargetId = int.Parse(cardObject.name);

    DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
    dialog.SetSize(DialogBase.Size.S);
    dialog.SetTitleLabel(Data.VoteInfo.title_text);
    dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
    dialog.SetFadeButtonEnabled(true);
    // Panel depth 2000 is set here, while the vote dialog's depth is left unchanged.
    dialog.SetPanelDepth(2000);

    dialog.SetText(string.Format(Data.SystemText.Get("Dia_Vote_001"), Data.VoteInfo.vote_target_list[voteTargetId]));
    dialog.onPushButton1 = delegate {
      VoteTask voteTask = new VoteTask();
      voteTask.SetParameter(voteId, voteTargetId);
      StartCoroutine(Toolbox.NetworkManager.Connect(voteTask, (r) => callback.Call()));
    };
  }


  /// <summary>
  /// Checks the global MyPage data, not this instance's _bannerList.
  /// </summary>
  public bool CanShowBanner() {
    if (Data.MyPage.data._bannerList != null && Data.MyPage.data._bannerList.Count > 0) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Returns false when no MyPageMenu instance exists.
  /// </summary>
  public static bool isFirsTips() {
    bool isFirstGuide = false;
    if (MyPageMenu.Instance != null) {
      isFirstGuide = MyPageMenu.Instance.IsFirstGuid;
    }
    return isFirstGuide;
  }

  /// <summary>
  /// The creation coroutine belongs to UIManager, not this component, so Unity does not stop it
  /// when this object is destroyed and it must be stopped here.
  /// </summary>
  protected void OnDestroy() {
    if (_loadAssetList != null && _loadAssetList.Count != 0) {
      Toolbox.ResourcesManager.RemoveAssetGroup(_loadAssetList);
    }

    if (_createCoroutine != null) {
      UIManager.GetInstance().StopCoroutine(_createCoroutine);
    }
  }
  
  /// <summary>
  /// Lookup table for gm_param parts. For example, the part "game_uid" becomes "game_uid=" followed
  /// by the viewer id.
  /// </summary>
  private BannerParam[] paramKey = new BannerParam[]
  {
    new BannerParam("game_uid", () => "game_uid=" + PlayerStaticData.UserViewerID)
  };

  /// <summary>
  /// Pairs a placeholder name with the function that produces its replacement text.
  /// </summary>
  private struct BannerParam{
    public string keyName;
    public Func<string> callback;

    public BannerParam(string key, Func<string> cb) {
      keyName = key;
      callback = cb;
    }
  }
}
