/*
 * Runs the whole login bonus sequence. When the view opens, Initialize reads the shared load data,
 * turns each bonus into asset paths and loads them as one group. It then builds the texture and
 * effect lookups that the parts fetch through the Get methods. Execute plays, in order, the normal
 * bonus, the continuous bonus if there is one and each special bonus. Skip and touch callbacks set
 * flags that Execute polls, and the view ends by moving to MyPage. Closing the view calls Destroy,
 * which frees the group and clears _isInit so a later open loads again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using System;
using System.Linq;
using Wizard.Scripts.Network.Data.TaskData.Arena;

namespace Wizard.UI.LoginBonus
{
  public class LoginBonusUI : UIBase
  {
    /// <summary>
    /// Order matters: Initialize casts each index of _effectNameTable to this enum, so
    /// ICON_1..ICON_3 must stay in the same order as that table.
    /// </summary>
    public enum EffectType
    {
      ICON_1, ICON_2, ICON_3,

      MAX
    };

    //--------------------------------------------------
    // public:
    //--------------------------------------------------

    public Common CommonParts { get { return _common; } }

    public Item ItemParts { get { return _parts_item; } }

    //--------------------------------------------------
    // override:
    //--------------------------------------------------

    public override void onFirstStart()
    {
      base.onFirstStart();
    }

    protected override void onOpen()
    {
      base.onOpen();

      StartCoroutine(OpenRoutine());
    }

    private IEnumerator OpenRoutine()
    {
      yield return StartCoroutine(Initialize());
    }

    protected override void onClose()
    {
      base.onClose();

      Destroy();
    }

    //--------------------------------------------------
    // プライベート:
    //--------------------------------------------------

    //-------------------------
    // パーツ:
    //-------------------------

    // 共通.
    [SerializeField]
    private Common _common = null;

    // 通常.
    [SerializeField]
    private Normal _normal = null;

    // 特別.
    [SerializeField]
    private Special _special = null;

    /// <summary>
    /// Built in code, not set from the inspector; it only runs when continuous data exists.
    /// </summary>
    private Continuous _continuous = new Continuous();

    // エフェクト用コンテナ.
    [SerializeField]
    private GameObject _effectRoot = null;

    // 暗転用コンテナ.
    [SerializeField]
    private GameObject _blackScreenRoot = null;

    // 暗転用スプライト.
    [SerializeField]
    private UISprite _blackScreenSprite = null;

    // アイテム配布情報のパーツ.
    [SerializeField]
    private Item _parts_item = null;

    //獲得報酬表示用ダイアログのパーツ.
    [SerializeField]
    private RewardBase _parts_rewardDialog = null;

    /// <summary>
    /// Seconds for the black overlay to fade to clear; Execute waits the same time before hiding
    /// the overlay root.
    /// </summary>
    private const float BLACK_SCREEN_FADEOUT_TIME = 0.5f;

    private const float WAIT_TIME_BEFORE_FADEIN = 0.2f;

    private const float TRANSITIONAL_BGM_DELAY_TIME = 0.5f;

    private LoadDetail _loadData = null;

    /// <summary>
    /// True only when the load data has continuous bonus data.
    /// </summary>
    private bool _isExistContinuous = false;

    /// <summary>
    /// Set by the skip button callback and polled by Execute; it is reset after each skip so the
    /// next screen is not skipped at once.
    /// </summary>
    private bool _isSkipped = false;

    private bool _isTouched = false;

    /// <summary>
    /// False when normal data is missing or has display type 1; the special screens then swap
    /// without fade close and open.
    /// </summary>
    private bool _isExisNormal = true;

    /// <summary>
    /// Guards Initialize against running twice; Destroy clears it.
    /// </summary>
    private bool _isInit = false;

    /// <summary>
    /// Every path loaded or handed back by the effect and sound loaders goes here so Destroy can
    /// remove them in one RemoveAssetGroup call.
    /// </summary>
    private List<string> _loadList = new List<string>();

    private Dictionary<string, Texture> _bgTexDic = new Dictionary<string, Texture>();

    private Dictionary<string, Texture> _rewardTexDic = new Dictionary<string, Texture>();

    private Dictionary<EffectType, GameObject> _effectDic = new Dictionary<EffectType, GameObject>();

    private static readonly string[] _effectNameTable = new string[]
    {
      "cmn_login_icon_1", "cmn_login_icon_2", "cmn_login_icon_3"
    };

    private IEnumerator Initialize()
    {
      // A second open before Destroy returns here and does not reload or start Execute again.
      if (_isInit) yield break;
      _isInit = true;

      _normal.gameObject.SetActive(false);
      _common.gameObject.SetActive(false);

      _loadData = Data.Load.data;
      var normalData = _loadData.NormalLoginBonusData;
      var continuousData = _loadData.ContinuousLoginBonusData;
      var specialDataList = _loadData.SpecialLoginBonusDataList;

      _isExistContinuous = (continuousData != null);
      _isSkipped = false;
      _isTouched = false;
      _isExisNormal = true;

      //display_type:1を防ぐため
      if ((normalData == null) || (normalData.DisplayType == 1))
      {
        // A dummy normal entry is put in so the rest of the method can read BgImageName and
        // RewardList without null checks; it is ended before Execute runs.
        _isExisNormal = false;
        _loadData.NormalLoginBonusData = normalData = new NormalData(NormalData.GetDummyInfo());
      }

      _common.SetCallbackToSkipBtn(Skipped);

      _normal.SetCallbackToBgCollider(Touched);
      _special.SetCallbackToBgCollider(Touched);

      var bgImageNameList = new List<string>();
      var rewardThumbnailList = new List<string>();
      var rewardSleeveList = new List<string>();
      var rewardEmblemList = new List<string>();
      normalData.ConvertJsonData();
      bgImageNameList.Add(normalData.BgImageName);
      rewardThumbnailList.AddRange(normalData.RewardList.Select(x => x.UserGoodsData.Thumbnail));
      
      if (_isExistContinuous)
      {
        continuousData.ConvertJsonData();
        rewardThumbnailList.AddRange(continuousData.RewardList.Select(x => x.UserGoodsData.Thumbnail));
      }
      
      // Sleeves and emblems get a one-letter suffix on their Id, e.g. Id 5 gives "5s" or "5e", so
      // their keys in _rewardTexDic stay apart; the letter is cut off again with Substring before
      // the path is built.
      for (int i = 0; i < specialDataList.Count; i++)
      {
        var data = specialDataList[i];

        data.ConvertJsonData();
        bgImageNameList.Add(data.BgImageName);

        foreach(var item in data.RewardList)
        {
          switch (item.UserGoodsData.GoodsType)
          {
            case UserGoods.Type.Sleeve:
              var sleeveName = item.UserGoodsData.Id.ToString() + 's';
              rewardSleeveList.Add(sleeveName);
              break;
            case UserGoods.Type.Emblem:
              string emblemName = item.UserGoodsData.Id.ToString() + 'e';
              rewardEmblemList.Add(emblemName);
              break;
            default:
              var thumbnailName = item.UserGoodsData.Thumbnail;
              rewardThumbnailList.Add(thumbnailName);
              break;
          }
        }
      }

      var resMgr = Toolbox.ResourcesManager;

      // Distinct is needed because Dictionary.Add below throws on a repeated key, e.g. two
      // specials that share one background.
      bgImageNameList = bgImageNameList.Distinct().ToList();
      _loadList.AddRange(bgImageNameList.Select(x => resMgr.GetAssetTypePath(x, ResourcesManager.AssetLoadPathType.Background, false)));
      rewardThumbnailList = rewardThumbnailList.Distinct().ToList();
      _loadList.AddRange(rewardThumbnailList.Select(x => resMgr.GetAssetTypePath(x, ResourcesManager.AssetLoadPathType.Item, false)));
      _loadList.AddRange(_effectNameTable.Select(x => resMgr.GetAssetTypePath(x, ResourcesManager.AssetLoadPathType.Effect2D, false)));
      rewardEmblemList = rewardEmblemList.Distinct().ToList();
      _loadList.AddRange(rewardEmblemList.Select(x => resMgr.GetAssetTypePath(x.Substring(0, x.Length - 1), ResourcesManager.AssetLoadPathType.Emblem_S, false)));
      rewardSleeveList = rewardSleeveList.Distinct().ToList();
      _loadList.AddRange(rewardSleeveList.Select(x => resMgr.GetAssetTypePath(x.Substring(0, x.Length - 1), ResourcesManager.AssetLoadPathType.SleeveTexture, false)));
     
      // All paths gathered so far are loaded together before any LoadObject call below reads them.
      yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadList));
     
      bgImageNameList.ForEach(x => _bgTexDic.Add(x, resMgr.LoadObject(resMgr.GetAssetTypePath(x, ResourcesManager.AssetLoadPathType.Background, true)) as Texture));
      rewardThumbnailList.ForEach(x => _rewardTexDic.Add(x, resMgr.LoadObject(resMgr.GetAssetTypePath(x, ResourcesManager.AssetLoadPathType.Item, true)) as Texture));
      rewardEmblemList.ForEach(x => _rewardTexDic.Add(x, resMgr.LoadObject(resMgr.GetAssetTypePath(x.Substring(0, x.Length - 1), ResourcesManager.AssetLoadPathType.Emblem_S, true)) as Texture));
      rewardSleeveList.ForEach(x => _rewardTexDic.Add(x, resMgr.LoadObject(resMgr.GetAssetTypePath(x.Substring(0, x.Length - 1), ResourcesManager.AssetLoadPathType.SleeveTexture, true)) as Texture));

      // Counts pending async loads: each effect shader and each sound sheet adds one, and its
      // callback takes one off; the loop below waits until it is back to zero.
      var lockCount = 0;
      for (int i = 0; i < _effectNameTable.Length; i++)
      {
        var obj = resMgr.LoadObject(resMgr.GetAssetTypePath(_effectNameTable[i], ResourcesManager.AssetLoadPathType.Effect2D, true)) as GameObject;
        var ins = NGUITools.AddChild(_effectRoot, obj);
        _effectDic.Add((EffectType)i, ins);

        ++lockCount;
        _loadList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(ins, () => { --lockCount; }));
      }

      ++lockCount;
      _loadList.Add(GameMgr.GetIns().GetSoundMgr().LoadSe(AreaSelectUI.CUESHEETNAME_MAP, () => { --lockCount; }));

      ++lockCount;
      _loadList.Add(GameMgr.GetIns().GetSoundMgr().LoadSe("se_login", () => { --lockCount; }));

      while (lockCount > 0) yield return null;

      // When normal is absent it is built and ended here so that Execute's IsEnd check skips the
      // normal screen.
      if ((Data.Load.data.NormalLoginBonusData.DisplayType == 1)
        || (!_isExisNormal))
      {
        _normal.Build(this, _loadData.NormalLoginBonusData);
        _normal.End();
      }

      StartCoroutine(Execute());

      // Reported as ready right after Execute starts, so Execute's first step waits for the
      // UIManager fade to finish.
      UIManager.GetInstance().OnReadyViewScene(true, null, null);
    }

    private IEnumerator Execute()
    {
      var uiMgr = UIManager.GetInstance();

      // Normal screen path: black overlay, fade out, play, then wait for a skip or a touch.
      if (!_normal.IsEnd())
      {
        _common.gameObject.SetActive(true);
        _normal.gameObject.SetActive(true);
        _special.gameObject.SetActive(false);

        _normal.Build(this, _loadData.NormalLoginBonusData);

        _common.ActivateSkipBtn();
        _common.InactivateTouchObject();
        _normal.InactivateBgCollider();

        // 暗転オープン.
        _blackScreenRoot.SetActive(true);
        // The overlay starts fully opaque and only fades after the UIManager fade is over, so the
        // screen is never seen half built.
        _blackScreenSprite.alpha = 1f;

        while (uiMgr.isFading()) yield return null;
        TweenAlpha.Begin(_blackScreenSprite.gameObject, BLACK_SCREEN_FADEOUT_TIME, 0f);

        yield return new WaitForSeconds(BLACK_SCREEN_FADEOUT_TIME);
        _blackScreenRoot.SetActive(false);

        _normal.Execute();

        while (!_normal.IsEnd() && !_isSkipped) yield return null;

        _common.InactivateSkipBtn();

        if (_isSkipped)
        {
          // A skip ends the part at once; the touch wait is left out on this path.
          _normal.End();
          _isSkipped = false;
        }
        else
        {
          _common.ActivateTouchObject();
          _normal.ActivateBgCollider();

          while (!_isTouched) yield return null;
          // Cleared so that the same touch does not also advance the next screen.
          _isTouched = false;

          _common.InactivateTouchObject();
          _normal.InactivateBgCollider();
        }
      }
      else
      {
        // Normal was already ended in Initialize, so only the UIManager fade is awaited.
        _normal.gameObject.SetActive(false);
        _common.gameObject.SetActive(false);

        while (uiMgr.isFading()) yield return null;
      }

      if (_isExistContinuous)
      {
        _continuous.Build(this, _loadData.ContinuousLoginBonusData);
        _continuous.Execute();

        while (!_continuous.IsEnd()) yield return null;
      }

      // Each special gets its own screen: fade close, rebuild, short wait, fade open, play, then
      // skip or touch; the fades only happen when a normal bonus was shown.
      for (int i = 0; i < _loadData.SpecialLoginBonusDataList.Count; i++)
      {
        var isFading = true;

        if (_isExisNormal)
        {
          uiMgr.CreatFadeClose(() => { isFading = false; });
          while (isFading) yield return null;
        }

        // Hides effects left running from the previous screen before the next special is built.
        StopAllEffect();
        _common.gameObject.SetActive(true);
        _common.ActivateTouchObject();
        _normal.gameObject.SetActive(false);
        _special.gameObject.SetActive(true);
        _special.Build(this, _loadData.SpecialLoginBonusDataList[i]);

        _common.ActivateSkipBtn();
        _special.InactivateBgCollider();

        yield return new WaitForSeconds(WAIT_TIME_BEFORE_FADEIN);

        if (_isExisNormal)
        {
          isFading = true;
          uiMgr.CreatFadeOpen(() => { isFading = false; });
          while (isFading) yield return null;
        }

        _special.Execute();

        while (!_special.IsEnd() && !_isSkipped) yield return null;

        _common.InactivateSkipBtn();

        if (_isSkipped)
        {
          _special.End();
          _isSkipped = false;
        }
        else
        {
          _common.ActivateTouchObject();
          _special.ActivateBgCollider();

          while (!_isTouched) yield return null;
          _isTouched = false;

          _common.InactivateTouchObject();
          _special.InactivateBgCollider();
        }
      }

      // Reached after the last special, or right after continuous when the list is empty.
      uiMgr.ChangeViewScene(UIManager.ViewScene.MyPage);
    }

    /// <summary>
    /// Frees the loaded asset group, clears the lookups and destroys the effect instances, then
    /// resets _isInit so the next open runs Initialize again.
    /// </summary>
    private void Destroy()
    {
      Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadList);
      _loadList.Clear();
      _bgTexDic.Clear();
      _rewardTexDic.Clear();
      foreach (var effect in _effectDic.Values)
      {
        UnityEngine.Object.Destroy(effect);
      }
      _effectDic.Clear();
      _isInit = false;

      _normal.Destroy();
      _special.Destroy();
    }

    //--------------------------------------------------
    // コールバック:
    //--------------------------------------------------

    private void Touched()
    {
      _isTouched = true;
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_FEED_TEXT);
    }

    private void Skipped()
    {
      _isSkipped = true;
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    }

    //--------------------------------------------------
    // publicメソッド:
    // Inspectorからは呼ばないこと
    //--------------------------------------------------

    public Texture GetBgTexture(string bgImageName)
    {
      // The indexer throws KeyNotFoundException for a name not loaded in Initialize; emblem and
      // sleeve keys must include their suffix letter.
      return _bgTexDic[bgImageName];
    }

    public Texture GetRewardTexture(string thumbnailName)
    {
      return _rewardTexDic[thumbnailName];
    }

    public GameObject GetEffect(EffectType type)
    {
      return _effectDic[type];
    }

    /// <summary>
    /// Only deactivates; the instances stay in _effectDic for reuse by the next screen.
    /// </summary>
    private void StopAllEffect()
    {
      foreach (var effect in _effectDic.Values)
      {
        effect.SetActive(false);
      }
    }

    /// 報酬を受け取った時のダイアログを生成する
    /// @param title: ダイアログタイトル
    /// @param reward: 報酬データ
    /// @param callbackOnClose: ダイアログを閉じた時のコールバック
    /// @return ダイアログ本体
    public DialogBase CreateRewardDialog(string title, Reward reward, System.Action callbackOnClose)
    {
      // A copy of the reward part prefab is made a child of the dialog, filled with one reward and
      // finished with EndCreate.
      var dialog = UIManager.GetInstance().CreateDialogClose(false);
      
      dialog.SetSize(DialogBase.Size.M);
      dialog.SetTitleLabel(title);
      dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
      dialog.OnClose = callbackOnClose;

      var reward_dialog = NGUITools.AddChild(dialog.gameObject, _parts_rewardDialog.gameObject).GetComponent<RewardBase>();
      reward_dialog.AddReward(reward);
      reward_dialog.EndCreate();

      return dialog;
    }
  }
}
