/*
 * Builds and drives the class view of the profile screen: one cloned item per class ID 1 to 8,
 * kept in _itemDict, plus the shared EXP, win-count and skin-button widgets that show whichever
 * class is current. Create must run once first, since it fills _itemDict and registers three page
 * callbacks with the Page base. Init then reads that dictionary to queue every class's level icon
 * and character texture as one async load, holding the ProfileUI lock until they are applied. When
 * a page switch ends, the outgoing item fades out and the incoming one gets its depth, labels,
 * win-list highlight and the skin button's click handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Asset;
using Cute;

namespace Wizard.UI.Profile
{
    /// <summary>
    /// プロフィールのクラスログボタンクリック時に表示される
    /// クラス解放状態、レベル、キャラクター、装備スキン変更等の機能モジュール
    /// </summary>
    public class ClassPage : Page
    {
        #region Inspectors

        /// <summary>
        /// パネル
        /// </summary>
        [SerializeField] private UIPanel _panel = null;

        /// <summary>
        /// 表示切替を行うTween
        /// </summary>
        [SerializeField] private TweenAlpha _tweenAlpha = null;

        /// <summary>
        /// クラスビューモード切り替えボタン
        /// </summary>
        [SerializeField] private GameObject _obj_skinChangeBtn = null;
        [SerializeField] private UILabel _label_skinChangeBtn = null;

        /// <summary>
        /// 次レベルまでに必要なEXP
        /// </summary>
        [SerializeField] private UILabel _label_headline_nextExp = null;
        [SerializeField] private UILabel _label_nextExp = null;

        /// <summary>
        /// EXPゲージ
        /// </summary>
        [SerializeField] private UIGauge _sprite_expGauge = null;

        /// <summary>
        /// クラス勝利数
        /// </summary>
        [SerializeField] private UILabel _label_headline_winNum = null;
        [SerializeField] private UILabel _label_winNum = null;

        /// <summary>
        /// クラスカードアイテムリストの親
        /// </summary>
        [SerializeField] private GameObject _obj_itemListRoot = null;

        /// <summary>
        /// 内部のクラスカードのPrefab
        /// </summary>
        [SerializeField] private GameObject _partsClassPageItem = null;

        #endregion

        #region Private Members

        /// <summary>
        /// MainScript
        /// </summary>
        private ProfileUI _mainScript = null;

        /// <summary>
        /// クラスカード一覧
        /// </summary>
        private Dictionary<int, ClassPageItem> _itemDict = new Dictionary<int, ClassPageItem>();

        #endregion

        #region Public Methods

        private void Awake()
        {
            // The prefab is a template placed in the scene; hiding it keeps it off screen, while
            // the clones made from it in Create are activated one by one.
            _partsClassPageItem.SetActive(false);
        }

        /// <summary>
        /// 初期化を行います。オブジェクトを作ってソート等もする為、一回しか呼ばないのだぞ。
        /// </summary>
        /// <param name="mainScript">プロフィール画面管理スクリプト</param>
        public void Create(ProfileUI mainScript)
        {
            _mainScript = mainScript;

            // テキスト
            SystemText st = Data.SystemText;
            _label_headline_nextExp.text = st.Get("Battle_0205");
            _label_headline_winNum.text = st.Get("Profile_0027");
            _label_skinChangeBtn.text = st.Get("Profile_0028");

            // スキン変更画面で使うリストの生成
            for (int classId = 1; classId <= 8; ++classId)
            {
                // Each clone is parented under the list root and bound to its class ID. The loop
                // is fixed at eight IDs, so _itemDict ends with keys 1 to 8, and a second Create
                // would throw on Dictionary.Add with a duplicate key.
                ClassPageItem item = NGUITools.AddChild(_obj_itemListRoot, _partsClassPageItem).GetComponent<ClassPageItem>();
                item.Create(_mainScript, classId);
                item.gameObject.SetActive(true);

                _itemDict.Add(classId, item);
                // Clone names follow the class ID, e.g. class 3 becomes "Class_3(Clone)".
                item.name = "Class_" + classId + "(Clone)";
            }

            // Pageを有効化
            gameObject.SetActive(true);

            // 表示開始
            Page.DelegatePage onStart = (isAnimate, beforeClassId, afterClassId) =>
            {
                // Showing the page raises its panel to the shared active depth before fading it
                // in, so it draws above pages left at the inactive depth.
                _panel.depth = _mainScript._activePanelDepth;
                _mainScript.StartTweenAlpha(_tweenAlpha, true, isAnimate);
            };
            // 非表示開始
            Page.DelegatePage onEnd = (isAnimate, beforeClassId, afterClassId) =>
            {
                _panel.depth = _mainScript._inactivePanelDepth;
                _mainScript.StartTweenAlpha(_tweenAlpha, false, isAnimate);
            };

            // ページ切り替え完了時の表示周りの処理
            Page.DelegatePage onSwitchEnd = (isAnimate, beforeClassId, afterClassId) =>
            {
                // Class IDs missing from _itemDict, such as 0 or 9, are skipped on either side, so
                // a switch from or to an unknown class only handles the known half.
                if (_itemDict.ContainsKey(beforeClassId))
                {
                    ClassPageItem beforePageItem = _itemDict[beforeClassId];
                    // Items sit one step below the page panel's depth, e.g. an active depth of 10
                    // puts the incoming item at 9, so the item draws just beneath this page's own
                    // panel.
                    beforePageItem.SetPanelDepth(_mainScript._inactivePanelDepth - 1);
                    _mainScript.StartTweenAlpha(beforePageItem._tweenAlpha, false, isAnimate);
                }

                if (_itemDict.ContainsKey(afterClassId))
                {
                    // Greys every win-count bar except the new class, then refreshes the shared
                    // EXP and win labels for it.
                    _mainScript._classWinNumList.ActiveOnlyClass(afterClassId);
                    SetClassInfo(afterClassId);

                    ClassPageItem afterPageItem = _itemDict[afterClassId];
                    afterPageItem.SetPanelDepth(_mainScript._activePanelDepth - 1);
                    _mainScript.StartTweenAlpha(afterPageItem._tweenAlpha, true, isAnimate);
                    afterPageItem.Display();

                    // The single skin button is reassigned on each switch, so clicks go to the
                    // item now on screen; the assignment replaces the previous handler rather than
                    // adding to it.
                    UIEventListener.Get(_obj_skinChangeBtn).onClick = afterPageItem.OnClickChangeSkinBtn;
                    // When IsBanshuOpen is true the button is hidden, though its handler is still
                    // wired above.
                    if (Cute.Certification.IsBanshuOpen)
                    {
                        _obj_skinChangeBtn.SetActive(false);
                    }
                }
            };

            // Registers the three delegates with the Page base; each one receives isAnimate and
            // the class IDs being left and entered.
            SetCallback(onStart, onEnd, onSwitchEnd);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // CharaTextureを全部読み込む
            ResourcesManager resMgr = Toolbox.ResourcesManager;
            // Collects two paths per class: its level icon, keyed by the zero-padded class ID
            // ("01" to "08"), and its profile art, named from the current skin. Eight classes
            // therefore yield sixteen paths, loaded as one group.
            List<string> assetPathList = new List<string>();
            foreach (var entry in _itemDict)
            {
                ClassCharacterMasterData charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(
                    entry.Key, true);
                assetPathList.Add(resMgr.GetAssetTypePath(entry.Key.ToString("00"),
                    Cute.ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, false));
                assetPathList.Add(resMgr.GetAssetTypePath(GetCharaTexName(charaPrm.skin_id),
                    Cute.ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
            }

            // Locks ProfileUI until the group finishes; the matching Unlock is in the completion
            // callback.
            _mainScript.Lock();
            // Registers the paths with ProfileUI's load list, the same list that skin changes
            // later add to and remove from.
            _mainScript.AddToLoadList(assetPathList);
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPathList, () =>
            {
                foreach (var entry in _itemDict)
                {
                    ClassPageItem pageItem = entry.Value;
                    // For each item, applies class info and both textures by rebuilding the same
                    // asset paths that were queued above.
                    ClassCharacterMasterData charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(
                        entry.Key, true);

                    pageItem.SetClassInfo(charaPrm);
                    pageItem.SetClassLevelBaseTexture(resMgr.LoadObject(
                        resMgr.GetAssetTypePath(entry.Key.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaIconLevel, true), true, false) as Texture);
                    pageItem.SetCharaTexture(resMgr.LoadObject(resMgr.GetAssetTypePath(GetCharaTexName(
                        charaPrm.skin_id), Cute.ResourcesManager.AssetLoadPathType.ClassCharaProfile, true), true, false) as Texture);
                }
                _mainScript.Unlock();
            }, true);

            // Runs right after starting the load, without waiting for it. Each item sets up its
            // skin list and has its tween set to hidden with no animation, so only the item chosen
            // by a later switch fades in.
            foreach (ClassPageItem classPageItem in _itemDict.Values)
            {
                classPageItem.Init();
                _mainScript.StartTweenAlpha(classPageItem._tweenAlpha, false, false);
            }
        }

        private void SetClassInfo(int classId)
        {
            // Fills the shared labels for one class. The level text goes onto that class's item,
            // while wins, gauge ratio and EXP to the next level go onto this page. The indexer
            // throws on a missing key, which is why the caller checks _itemDict first.
            CharacterExps exps = CharacterExps.GetClassCharacterExps(classId);

            _itemDict[classId].SetClassLevelLabel(exps.ClassLv.ToString());

            ClassCharaPrm classPrm = GameMgr.GetIns().GetDataMgr().GetClassPrm(classId);
            _label_winNum.text = classPrm.GetClassCharaWin().ToString();

            _sprite_expGauge.Value = exps.ExpRatioInCurrentLv;
            _label_nextExp.text = exps.ExpRequiredInLvUp.ToString();
        }

        /// <summary>
        /// キャラクタテクスチャ名を取得
        /// </summary>
        /// <param name="skinId">スキンID</param>
        /// <returns></returns>
        public static string GetCharaTexName(int skinId)
        {
            // Zero-pads to two digits, e.g. skin 7 gives "class_07_profile" and skin 112 gives
            // "class_112_profile"; ClassPageItem uses the same name to load and unload profile
            // art.
            return "class_" + skinId.ToString("00") + "_profile";
        }

        /// <summary>
        /// 終了遷移時の処理
        /// </summary>
        public IEnumerator Final()
        {
            ResetImageSelection();
            // Yields once per frame until IsDuringResetImageSelection reports false.
            while (IsDuringResetImageSelection())
            {
                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// 終了時画像未選択化
        /// </summary>
        private void ResetImageSelection()
        {
            foreach (ClassPageItem pageItem in _itemDict.Values)
            {
            }
        }

        /// <summary>
        /// 終了時画像未選択化実行中
        /// </summary>
        private bool IsDuringResetImageSelection()
        {
            return false;
        }

        #endregion
    }
}
