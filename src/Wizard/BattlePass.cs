/*
 * Builds the battle pass screen: when opened it fetches season data from the server, preloads
 * reward and poster assets, and only then fills the header, contents and card pool and finishes
 * opening. The card pool is initialized during preloading and then shared with the contents view.
 * After purchases or appeal dialogs, ViewUpdate fetches the data again and redraws without loading
 * assets again. The once-per-season tips and the premium pass appeal are tracked in PlayerPrefs.
 * The asset group loaded on open is kept in a list and released, along with the card pool, when
 * the object is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
  public class BattlePass : UIBase
  {
    public const int LAST_TIPS_LEASON_INVALID_VALUE = -1;
    public const int TIPS_INVALID_SEASON = 1;

    [SerializeField]
    UIButton _premiumPassPurchaseButton = default;
    [SerializeField]
    BattlePassHeader _battlePassHeader = default;
    [SerializeField]
    BattlePassContents _battlePassContents = default;
    [SerializeField]
    UITexture _posterTexture = default;
    [SerializeField]
    BattlePassCardPool _cardPool = default;

    private const string POSTER_PATH = "battle_pass_poster";

    /// <summary>
    /// Paths loaded by LoadResources; UnloadResources removes exactly this group and then clears
    /// it.
    /// </summary>
    private List<string> _loadedResourceList;

    /// <summary>
    /// 初回生成時
    /// </summary>
    public override void onFirstStart()
    {
      IsShowFooterMenu = true;
      base.onFirstStart();
      // タイトルバー
      UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("BattlePass_0012"), UIManager.ViewScene.MyPage);

      UIManager.GetInstance().SetLayerRecursive(transform, LayerMask.NameToLayer("MyPage"));

      _premiumPassPurchaseButton.onClick.Add(new EventDelegate(() =>
      {
        OnPushPremiumPassPurchaseButton();
      }));
    }

    /// <summary>
    /// base.onOpen is called only from inside the load callback, so the screen is not reported as
    /// open until the server data, assets and card pool are all ready.
    /// </summary>
    protected override void onOpen()
    {
      var task = new BattlePassInfoTask();
      UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
      {
        var resMgr = Toolbox.ResourcesManager;
        var posterImageFileName = $"{task.SeasonId}_battle_pass_poster";
        LoadResources(task.BattlePassRewardInfos, posterImageFileName, () =>
        {
          _posterTexture.mainTexture = resMgr.LoadObject<Texture>(resMgr.GetAssetTypePath(posterImageFileName, ResourcesManager.AssetLoadPathType.BattlePass, true), true, false);
          _premiumPassPurchaseButton.gameObject.SetActive(task.CanPurchase);
          _battlePassHeader.Initialize(task);
          _battlePassContents.Initialize(task, _cardPool);

          base.onOpen();

          // Tips appear once per season: the season id is stored right after they start, so
          // reopening in the same season skips them. Season id 1 never shows them.
          if (task.SeasonId != 1 && task.SeasonId != PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.BATTLE_PASS_LAST_TIPS_LEASON))
          {
            // The appeal check runs in the tips callback so the appeal dialog follows the tips
            // instead of opening alongside them.
            UIManager.GetInstance().StartFirstTips(FirstTips.TipsType.BATTLE_PASS, () =>
            {
              CheckPremiumPassAppeal(task);
            });

            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.BATTLE_PASS_LAST_TIPS_LEASON, task.SeasonId);
          }
          else
          {
            CheckPremiumPassAppeal(task);
          }

          UIManager.GetInstance().OnReadyViewScene(true);
        });
      }));
    }

    /// <summary>
    /// Mypageに戻ったときの更新処理
    /// </summary>
    private void ViewUpdate()
    {
      // Refresh path used after the purchase or appeal dialogs. It reuses the assets already
      // loaded and only resets the pooled cards before it rebuilds the views.
      var task = new BattlePassInfoTask();
      UIManager.GetInstance().StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
      {
        _cardPool.AllCardEscapeAndHide();
        _cardPool.SetRewardCardObject(task.BattlePassRewardInfos);
        _premiumPassPurchaseButton.gameObject.SetActive(task.CanPurchase);
        _battlePassHeader.Initialize(task);
        _battlePassContents.Initialize(task, _cardPool);
      }));
    }

    /// <summary>
    /// カードや画像などを先に読み込んでおく
    /// </summary>
    private void LoadResources(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos, string posterImageFileName, Action onFinish)
    {
      var resourcePathList = ResourcePathList(rewardInfos, posterImageFileName);
      StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(resourcePathList, () =>
      {
        // The list is filled only after the async load finishes, so a destroy before then has no
        // group to remove.
        _loadedResourceList = new List<string>();
        _loadedResourceList.AddRange(resourcePathList);
        _cardPool.Initialize(rewardInfos, onFinish);
      }));
    }

    /// <summary>
    /// 読み込むアセットリストの作成
    /// </summary>
    private List<string> ResourcePathList(Dictionary<BattlePassType, BattlePassRewardInfo> rewardInfos, string posterImageFileName)
    {
      var resourcePathList = new List<string>();
      foreach (var rewardInfo in rewardInfos.Values)
      {
        foreach (var reward in rewardInfo.RewardList)
        {
          resourcePathList.Add(GetRewardResourcePath(reward.UserGoodsData));
        }
      }

      resourcePathList.Add(Toolbox.ResourcesManager.GetAssetTypePath(posterImageFileName, ResourcesManager.AssetLoadPathType.BattlePass, false));

      return resourcePathList;
    }

    /// <summary>
    /// 報酬のリソースパスを取得する
    /// </summary>
    public static string GetRewardResourcePath(UserGoods rewardUserGoods, bool isFetch = false)
    {
      var path = string.Empty;
      switch (rewardUserGoods.GoodsType)
      {
        case UserGoods.Type.Skin:
          path = Toolbox.ResourcesManager.GetAssetTypePath(rewardUserGoods.GetUserGoodsIndividualImageName(), ResourcesManager.AssetLoadPathType.Item, isFetch);
          break;
        case UserGoods.Type.Sleeve:
          var sleeveId = Toolbox.ResourcesManager.GetExistingSleeveId(rewardUserGoods.Id);
          path = Toolbox.ResourcesManager.GetAssetTypePath(sleeveId.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture, isFetch);
          break;
        case UserGoods.Type.Emblem:
          path = Toolbox.ResourcesManager.GetAssetTypePath(rewardUserGoods.Id.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M, isFetch);
          break;
        case UserGoods.Type.Card:
          break;
        default:
          path = Toolbox.ResourcesManager.GetAssetTypePath(rewardUserGoods.Thumbnail, ResourcesManager.AssetLoadPathType.Item, isFetch);
          break;
      }
      return path;
    }

    /// <summary>
    /// プレミアムバスのボタンを押す
    /// </summary>
    private void OnPushPremiumPassPurchaseButton()
    {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      // ViewUpdate is passed so the screen refreshes after the purchase dialog.
      BattlePassPurchaseDialog.Create(ViewUpdate);
    }

    /// <summary>
    /// プレミアムパスの訴求レベルの条件が満たされているか確認する
    /// </summary>
    private void CheckPremiumPassAppeal(BattlePassInfoTask task)
    {
      // 購入権が無ければ、訴求は表示しない
      if (!task.CanPurchase) { return; }
      // 訴求のレベルがなければ、訴求は表示しない
      if (task.PremiumPassAppealLevel.Count == 0) { return; }

      var level = task.BattlePassGaugeInfo.CurrentLevel;
      var lastAppealLevel = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_LEVEL);
      var season = task.SeasonId;

      // シーズンが進んだ場合は初めての訴求としたいので、前回訴求レベルを初期化する
      if (season > PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_SEASON))
      {
        lastAppealLevel = 0;
      }

      // 現在のレベルが訴求したいレベルと一致していたら訴求を出す
      if (task.PremiumPassAppealLevel.Where(x => x > lastAppealLevel).Any(x => level >= x))
      {
        BattlePassAppealDialog.Create(task, ViewUpdate);

        // 訴求を出したレベルにシーズンを記録する
        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_SEASON, season);
        // 訴求を出したレベルを記録する
        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PREMIUM_PASS_APPEAL_LAST_LEVEL, level);
      }
    }

    /// <summary>
    /// 共通背景を使用するか
    /// </summary>
    /// <returns>true:共通背景を使用する</returns>
    public override bool IsUseCommonBackground()
    {
      // trueで表示・falseで非表示
      return true;
    }

    /// <summary>
    /// リソースデータの解放
    /// </summary>
    private void UnloadResources()
    {
      Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
      _loadedResourceList = null;

      // The pool is disposed after the asset group is removed.
      _cardPool.Dispose();
    }

    protected override void OnDestroy()
    {
      UnloadResources();

      base.OnDestroy();
    }
  }
}
