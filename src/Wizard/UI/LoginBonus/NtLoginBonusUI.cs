/*
 * Runs a login bonus screen that can show up to three bonus kinds in turn (new, normal and
 * special), chosen by curIndex 0, 1 or 2. Start calls init to read each bonus from Data.Load.data
 * and gather their rewards. It then either hands over to the legacy LoginBonusUI when no bonus
 * applies, or wires listeners, draws the first bonus and starts async asset loading;
 * loadEffectAndSound finishes the loads, builds the card and redraws. Tapping the card runs
 * showAnimation, which sets isShowAnimation so updateUI swaps the spinning card for the reward
 * grid, and tapping the current reward plays a banner after which onRewardGet moves to the next
 * bonus or leaves the screen. Update drives scrollbar easing and the idle card wobble, and
 * OnDestroy releases everything gathered in _loadList.
 */
using Wizard.Scripts.Network.Data.TaskData.Arena;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using System;
using System.Linq;
using System.Collections;
using Wizard.ui;
using Wizard.Scripts.master;

namespace Wizard.UI.LoginBonus
{
    /// <summary>
    /// Holds both the new-style view (NewTypeObj) and a switch to the legacy LoginBonusUI found on
    /// the parent of OldTypeObj, which it enables when the new view has nothing to show.
    /// </summary>
    public class NtLoginBonusUI : MonoBehaviour
    {

        /// <summary>
        /// init starts RandomTimer somewhere in [-0.3, 0], so the idle wobble begins after a short
        /// random delay; showRewardAnimation also uses this value as the duration of the banner
        /// background's scale tween.
        /// </summary>
        private const float RANDOM_TIMER_RANGE = 0.3f;
        /// <summary>
        /// Scales the Y-axis wobble against the Z-axis wobble: with RandomDir at ±1 the Y angle
        /// swings up to 5 degrees while Z swings 1 degree around its 5-degree base.
        /// </summary>
        private const float RANDOM_FACTOR = 5.0f;

        #region UI変数
        public UILabel TxtTitle;
        public UILabel TxtTitleSub;
        public GameObject CardParent;
        public GameObject DetailParent;

        public UITexture TexBG;

        public GameObject NextRewardObj;

        public UILabel TxtNextDay;
        public UITexture TexNextReward;
        public UITexture TexNextBG;
        public UILabel TxtNextRewardNum;
        public UILabel TxtCurRewardNum;
        public UITexture TexCurReward;

        public UILabel TxtClickDes;

        public UIGrid GridReward;
        public GameObject ItemReward;

        public GameObject BonusBottomObj;

        public UIScrollBar Scrollbar;
        public UIScrollView ScrollView;

        public GameObject BtnLeft;
        public GameObject BtnRight;
        public GameObject BtnDrag;

        public UIPanel BlackScreen;

        public GameObject OldTypeObj;
        public GameObject NewTypeObj;

        public GameObject RewardGetObj;
        public GameObject RewardGetBG;
        public UILabel TxtRewardGet;
        #endregion

        /// <summary>
        /// Collects every asset path, sound handle and effect handle this screen loads, so
        /// OnDestroy can release them as one group.
        /// </summary>
        private List<string> _loadList = new List<string>();

        /// <summary>
        /// 演出中フラグ
        /// </summary>
        private bool isShowAnimation = false;

        /// <summary>
        /// newLoginBonus, normalLoginBonus and specialLoginBonus stay null unless init finds usable
        /// data; normalLoginBonus is reset to null when its DisplayType is 0, and specialLoginBonus
        /// is assigned only when _isExistSpecial is true.
        /// </summary>
        private NormalData newLoginBonus = null;
        private NormalData normalLoginBonus = null;
        private ContinuousData continuousLoginBonus = null;
        private SpecialData specialLoginBonus = null;

        /// <summary>
        /// Union of the reward lists of every bonus that is present, the continuous one included;
        /// loadResources reads it only to queue thumbnails.
        /// </summary>
        private List<Reward> rewardList = new List<Reward>();

        /// <summary>
        /// The continuous bonus is loaded and its rewards preloaded, but curIndex never selects it,
        /// so it gets no page of its own.
        /// </summary>
        private bool _isExistContinuous = false;
        private bool _isExistSpecial = false;

        #region 演出変数

        /// <summary>
        /// 0 selects newLoginBonus, 1 normalLoginBonus and any other value specialLoginBonus;
        /// updateUI, updateItem and loadCardObj dereference the selected bonus, so it must be
        /// non-null whenever they run.
        /// </summary>
        private int curIndex = 0;

        /// <summary>
        /// 0 means idle, 1 means jump straight to scrollValue on the next frame (set by updateUI)
        /// and 2 means step toward it (set by the arrow buttons); Update resets it to 0 once within
        /// 0.01 of the target, and onClickDrag resets it too.
        /// </summary>
        private int scrollingType = 0;
        private float scrollValue = 0.0f;

        /// <summary>
        /// Both effects stay null until loadEffectAndSound creates them; selectEffect marks the
        /// current reward cell, while nextSelectEffect is parented under TexNextReward and kept
        /// hidden.
        /// </summary>
        private GameObject selectEffect;
        private GameObject nextSelectEffect;

        /// <summary>
        /// The sleeve instance placed under CardParent; loadCardObj destroys and rebuilds it each
        /// time curIndex changes.
        /// </summary>
        private GameObject cardSleeve;

        /// <summary>
        /// While ClickRotateTime is above zero, Update counts it down over ClickRotateTimeTotal
        /// seconds and adds an eased spin of up to 720 degrees on top of the wobble.
        /// </summary>
        private float ClickRotateTimeTotal = 1.0f;
        private float ClickRotateTime = 0.0f;

        /// <summary>
        /// RandomDir is +1 or -1 and sets the wobble's phase direction; RandomTimer is the wobble
        /// clock, starting slightly negative.
        /// </summary>
        private float RandomDir = 0f;
        private float RandomTimer = 0.0f;

        /// <summary>
        /// True from a card tap until the post-flip tweens end or the reward is clicked; while set,
        /// the wobble stops, further card taps are ignored and onScrollChange leaves the effect
        /// layer alone.
        /// </summary>
        private bool isShowingAnimation = false;

        /// <summary>
        /// Stops showRewardAnimation from starting a second banner while one is still playing.
        /// </summary>
        private bool isShowingReward = false;

        /// <summary>
        /// Resting local position of NextRewardObj, captured in init before any tween moves it;
        /// showAnimation and onClickGet both return the object to it.
        /// </summary>
        private Vector3 nextObjPos;

        #endregion

        void Start()
        {
            // init must run first because the branch below depends on the flags and bonus fields
            // it sets.
            init();

            // 各種がなくて置き換え用に作ったので
            if (_isExistSpecial == false && newLoginBonus == null
                && normalLoginBonus == null)
            {
                // None of new, normal or displayed special is present (a continuous bonus alone
                // does not count), so control passes to the legacy LoginBonusUI and only the
                // fade-in runs here.
                NewTypeObj.SetActive(false);
                OldTypeObj.SetActive(true);

                LoginBonusUI ui = OldTypeObj.transform.parent.GetComponent<LoginBonusUI>();
                ui.enabled = true;

                // Fades the black panel out with no follow-up action; showBlackScreen invokes its
                // callback directly, so an empty lambda is passed rather than null.
                showBlackScreen(() => {
                });
            }
            else
            {
                // Picks the first available bonus in the order new, normal, special; curIndex 2 is
                // reached only when _isExistSpecial is true, given the condition above.
                if (newLoginBonus != null)
                {
                    curIndex = 0;
                }
                else if (normalLoginBonus != null)
                {
                    curIndex = 1;
                }
                else
                {
                    curIndex = 2;

                }

                // This first updateUI takes the card branch because isShowAnimation is still
                // false, so it does not touch selectEffect, which stays null until
                // loadEffectAndSound runs and calls updateUI again.
                initEventListener();
                updateUI();
                loadResources();
            }

            // On iPhone X layouts the background is enlarged by 10 percent.
            if (UIManager.IsIphoneX)
            {
                var t = TexBG.transform;
                if (t != null)
                {
                    t.localScale = Vector3.one * 1.1f;
                }
            }
        }

        void Update()
        {
            // Scroll
            if (scrollingType != 0)
            {
                // Eases the scrollbar toward scrollValue. For example, in stepped mode going from
                // 0.3 to 0.8 the steps are 0.1 four times (to 0.7), then 0.05 twice (to 0.8),
                // after which the remaining difference is under 0.01 and scrolling stops.
                float Value = Scrollbar.value;

                float diff = Mathf.Abs(Value - scrollValue);

                if (diff <= 0.01f)
                {
                    scrollingType = 0;
                }
                else
                {
                    float d_diff = 0.0f;

                    // Jump mode covers the whole distance in one frame; stepped mode moves at most
                    // 0.1 per frame, then 0.05, and finally the small remainder.
                    if (scrollingType == 1)
                    {
                        d_diff = diff;
                    }
                    else
                    {
                        if (diff > 0.1f)
                        {
                            d_diff = 0.1f;
                        }
                        else if (diff > 0.05f)
                        {
                            d_diff = 0.05f;
                        }
                        else
                        {
                            d_diff = diff;
                        }
                    }

                    // スクロール規定
                    if (Value < scrollValue)
                    {
                        Scrollbar.value += d_diff;
                    }
                    else
                    {
                        Scrollbar.value -= d_diff;
                    }
                }
            }

            // CardMove
            if (isShowingAnimation == false && CardParent.activeSelf)
            {
                float x = 0;

                if (ClickRotateTime > 0)
                {
                    ClickRotateTime -= Time.deltaTime;

                    if (ClickRotateTime < 0)
                    {
                        ClickRotateTime = 0;
                    }

                    // t is progress from 0 to 1; after t-- and -(t^4 - 1) it becomes 1 - (1 -
                    // progress)^4, a quartic ease-out. At half time that gives 1 - 0.0625 =
                    // 0.9375, so x = 675 of the 720 degrees.
                    float t = (ClickRotateTimeTotal - ClickRotateTime) / ClickRotateTimeTotal;
                    t--;
                    t = -(t * t * t * t - 1);

                    x = 720 * t;
                }

                RandomTimer += Time.deltaTime;

                // RandomTimer starts negative, so the card keeps its current rotation until the
                // random start delay has passed.
                if (RandomTimer >= 0)
                {
                    // Y is the eased spin plus RandomDir times 5 times sin(RandomTimer / 2); Z is
                    // 5 plus RandomDir times sin(RandomTimer), so the tilt stays between 4 and 6
                    // degrees and the Y sway is twice as slow.
                    CardParent.transform.localEulerAngles = new Vector3(0, x + RandomDir * RANDOM_FACTOR * Mathf.Sin(RandomTimer / 2), 5 + (RandomDir * Mathf.Sin(RandomTimer)));
                }
            }
        }

        private void OnDestroy()
        {
            // Releases every path and handle added by loadResources and loadEffectAndSound in one
            // call.
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadList);
        }

        private void loadResources()
        {
            // Attaches the shared UI atlases to this object before any asset loading starts.
            UIManager.GetInstance().AttachAtlas(gameObject);

            var ResMgr = Cute.Toolbox.ResourcesManager;

            // カード系
            _loadList.Add(ResMgr.GetAssetTypePath("sleeve_CardBase", ResourcesManager.AssetLoadPathType.CardDeco, false));
            // The sleeve base prefab and sleeve mesh are queued for every bonus; each bonus then
            // adds its own background and, when present, its sleeve material and character
            // profile.
            _loadList.Add(ResMgr.GetAssetTypePath("md_card_sleeve", ResourcesManager.AssetLoadPathType.SleeveMesh, false));

            if (newLoginBonus != null)
            {
                _loadList.Add(ResMgr.GetAssetTypePath(newLoginBonus.SleeveID.ToString(), ResourcesManager.AssetLoadPathType.SleeveMaterial, false));
                _loadList.Add(ResMgr.GetAssetTypePath(newLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background, false));

                if (newLoginBonus.CharaID > 0)
                {
                    // CharaID is padded to two digits, so a CharaID of 3 gives "class_03_profile";
                    // IDs of 0 or less add no profile.
                    _loadList.Add(ResMgr.GetAssetTypePath("class_" + newLoginBonus.CharaID.ToString("00") + "_profile", ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
                }
            }

            if (normalLoginBonus != null)
            {
                _loadList.Add(ResMgr.GetAssetTypePath(normalLoginBonus.SleeveID.ToString(), ResourcesManager.AssetLoadPathType.SleeveMaterial, false));
                _loadList.Add(ResMgr.GetAssetTypePath(normalLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background, false));

                if (normalLoginBonus.CharaID > 0)
                {
                    _loadList.Add(ResMgr.GetAssetTypePath("class_" + normalLoginBonus.CharaID.ToString("00") + "_profile", ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
                }
            }

            if (_isExistSpecial)
            {
                _loadList.Add(ResMgr.GetAssetTypePath(specialLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background, false));

                if (specialLoginBonus.CharaID > 0)
                {
                    _loadList.Add(ResMgr.GetAssetTypePath("class_" + specialLoginBonus.CharaID.ToString("00") + "_profile", ResourcesManager.AssetLoadPathType.ClassCharaProfile, false));
                }
            }

            // Covers rewards from every bonus, the continuous one included, so all thumbnails used
            // by the grids and the next-reward panel are loaded up front.
            for (int i = 0; i < rewardList.Count; i++)
            {
                string thumbnail = rewardList[i].UserGoodsData.ThumbnailNt;

                _loadList.Add(ResMgr.GetAssetTypePath(thumbnail, ResourcesManager.AssetLoadPathType.Item, false));
            }

            // Bonuses often share backgrounds or thumbnails, so duplicates are collapsed before
            // the 2D effect path is appended.
            _loadList = _loadList.Distinct().ToList();

            _loadList.Add(ResMgr.GetAssetTypePath("cmn_login_icon_3", ResourcesManager.AssetLoadPathType.Effect2D, false));

            // Once the whole group has loaded, the coroutine loads sounds and builds the effects;
            // card construction waits until then.
            StartCoroutine(ResMgr.LoadAssetGroupAsync(_loadList, () =>
            {
                StartCoroutine(loadEffectAndSound());
            }));
        }

        /// <summary>
        /// Each async load increments lockCount before it starts and its completion callback
        /// decrements it, so the coroutine holds until all four loads (two sound sheets and two
        /// effect shader setups) have finished.
        /// </summary>
        private IEnumerator loadEffectAndSound()
        {
            // ロード中ロック
            int lockCount = 0;

            lockCount++;
            // LoadSe returns a handle that is kept in _loadList so OnDestroy releases the sound
            // sheet with the assets.
            _loadList.Add(GameMgr.GetIns().GetSoundMgr().LoadSe(AreaSelectUI.CUESHEETNAME_MAP,
                () =>
                {
                    lockCount--;
                }));

            lockCount++;
            _loadList.Add(GameMgr.GetIns().GetSoundMgr().LoadSe("se_login",
                () =>
                {
                    lockCount--;
                }));

            // ボタン選択エフェクト
            lockCount++;

            ResourcesManager res = Cute.Toolbox.ResourcesManager;

            GameObject iconEffect = res.LoadObject(res.GetAssetTypePath("cmn_login_icon_3", ResourcesManager.AssetLoadPathType.Effect2D), true, false) as GameObject;
            // The effect is added as a child of this object, its particles shrunk to 80 percent,
            // then moved under TexNextReward, centred on it and hidden.
            GameObject btnSelectEffect = NGUITools.AddChild(gameObject, iconEffect);
            ParticleSystem[] actives = btnSelectEffect.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem active in actives)
            {
                active.startSize *= 0.8f;
            }

            nextSelectEffect = btnSelectEffect;

            nextSelectEffect.transform.parent = TexNextReward.transform;
            nextSelectEffect.transform.position = TexNextReward.transform.position;

            nextSelectEffect.SetActive(false);

            // SetUIParticleShader returns extra load handles, appended for release in OnDestroy;
            // its callback releases this step's lock.
            _loadList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(btnSelectEffect,
                () =>
                {
                    lockCount--;
                }));

            // ナビ用エフェクト
            lockCount++;

            string effPath = res.GetAssetTypePath("cmn_login_icon_3", ResourcesManager.AssetLoadPathType.Effect2D);
            // A second, separately instantiated copy of the same effect serves as the marker on
            // the current reward cell; its particles get a fixed start colour and 80 percent size,
            // and it stays hidden until updateItem places it.
            GameObject effect = GameObject.Instantiate(res.LoadObject(effPath, true, false) as GameObject);

            ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].startColor = new Color(1 / 255f * 247, 1 / 255f * 215, 1 / 255f * 87);
                particles[i].startSize *= 0.8f;
            }

            selectEffect = effect;
            selectEffect.SetActive(false);

            _loadList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(effect,
                () =>
                {
                    lockCount--;
                }));

            // Polls once per frame until every callback above has run.
            while (lockCount > 0)
            {
                yield return null;
            }

            // Signals that the view is ready, then builds the card from the now-loaded sleeve
            // assets and redraws with them.
            UIManager.GetInstance().OnReadyViewScene();
            loadCardObj();

            updateUI();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void init()
        {
            // Captured before any animation offsets NextRewardObj, so it is the true resting
            // position.
            nextObjPos = NextRewardObj.transform.localPosition;

            // Randomises the wobble direction and delays its start by up to RANDOM_TIMER_RANGE
            // seconds.
            RandomDir = UnityEngine.Random.value > 0.5 ? 1 : -1;
            RandomTimer = UnityEngine.Random.Range(-RANDOM_TIMER_RANGE, 0.0f);

            _isExistContinuous = Data.Load.data.ContinuousLoginBonusData != null;

            // Only the first special entry is considered, and it counts only with DisplayType 1;
            // any other entries in the list are ignored.
            if (Data.Load.data.SpecialLoginBonusDataList.Count > 0)
            {
                // ConvertJsonData is called before DisplayType is read here, and before each
                // bonus's RewardList is read below.
                Data.Load.data.SpecialLoginBonusDataList[0].ConvertJsonData();

                if (Data.Load.data.SpecialLoginBonusDataList[0].DisplayType == 1)
                {
                    _isExistSpecial = true;
                }
                else
                {
                    _isExistSpecial = false;
                }
            }
            else
            {
                _isExistSpecial = false;
            }
            
            // Each bonus adds its rewards to rewardList in the order new, normal, continuous,
            // special.
            if (Data.Load.data._newLoginBonusData != null)
            {
                newLoginBonus = Data.Load.data._newLoginBonusData;
                newLoginBonus.ConvertJsonData();

                rewardList.AddRange(newLoginBonus.RewardList);
            }

            if (Data.Load.data.NormalLoginBonusData != null)
            {
                normalLoginBonus = Data.Load.data.NormalLoginBonusData;
                normalLoginBonus.ConvertJsonData();

                // displayが0だったら
                if (normalLoginBonus.DisplayType == 0)
                {
                    normalLoginBonus = null;
                }
                else
                {
                    rewardList.AddRange(normalLoginBonus.RewardList);
                }
            }

            if (_isExistContinuous)
            {
                continuousLoginBonus = Data.Load.data.ContinuousLoginBonusData;
                continuousLoginBonus.ConvertJsonData();

                rewardList.AddRange(continuousLoginBonus.RewardList);
            }

            if (_isExistSpecial)
            {
                specialLoginBonus = Data.Load.data.SpecialLoginBonusDataList[0];
                specialLoginBonus.ConvertJsonData();

                rewardList.AddRange(specialLoginBonus.RewardList);
            }
        }

        /// <summary>
        /// 画面を暗転
        /// </summary>
        /// <param name="callback"></param>
        private void showBlackScreen(Action callback)
        {
            // The black panel is made fully opaque, faded to alpha 0 over 0.5 seconds, then
            // deactivated before the callback runs.
            GameObject black = BlackScreen.gameObject;
            black.SetActive(true);
            BlackScreen.alpha = 1;

            TweenAlpha.Begin(black, 0.5f, 0)
                .SetOnFinished(() =>
                {
                    black.SetActive(false);
                    callback();
                });
        }

        #region カードを読み込む

        /// <summary>
        /// カードを読み込んでセット
        /// </summary>
        private void loadCardObj()
        {
            // Destroys the previous sleeve instance so that moving to the next bonus leaves only
            // one card under CardParent.
            if (cardSleeve != null)
            {
                Destroy(cardSleeve);
            }

            var ResMgr = Cute.Toolbox.ResourcesManager;

            // スリーブ
            cardSleeve = ResMgr.LoadObject(ResMgr.GetAssetTypePath("sleeve_CardBase", ResourcesManager.AssetLoadPathType.CardDeco), true, false) as GameObject;
            // The loaded sleeve prefab gets the card mesh before it is copied under CardParent
            // below.
            cardSleeve.name = "CardBase";
            cardSleeve.GetComponent<MeshFilter>().sharedMesh = ResMgr.LoadObject<Mesh>(ResMgr.GetAssetTypePath("sleeve_md_Card", ResourcesManager.AssetLoadPathType.SleeveMesh));

            long sleeveId = 0;

            // Chooses the sleeve for the current bonus; if curIndex is 2 without a special bonus,
            // sleeveId stays 0.
            if (curIndex == 0)
            {
                sleeveId = newLoginBonus.SleeveID;
            }
            else if (curIndex == 1)
            {
                sleeveId = normalLoginBonus.SleeveID;
            }
            else
            {
                if (_isExistSpecial)
                {
                    sleeveId = specialLoginBonus.SleeveID;
                }

            }

            // Loads the sleeve material and its texture by sleeve ID; if the material fails to
            // load, the renderer is given null.
            Material moru = ResMgr.LoadObject(ResMgr.GetAssetTypePath(sleeveId.ToString(), ResourcesManager.AssetLoadPathType.SleeveMaterial), true, false) as Material;

            if (moru != null)
            {
                moru.mainTexture = ResMgr.LoadObject<Texture>(ResMgr.GetAssetTypePath(sleeveId.ToString(), ResourcesManager.AssetLoadPathType.SleeveTexture));
                // Looks the shader up again by its own name so the material uses the shader
                // instance found at runtime.
                moru.shader = Shader.Find(moru.shader.name);
            }

            cardSleeve.GetComponent<MeshRenderer>().material = moru;

            // 子:親
            cardSleeve = NGUITools.AddChild(CardParent, cardSleeve);
            cardSleeve.transform.localScale = new Vector3(80, 80, 80);
            cardSleeve.transform.localPosition = Vector3.back * 200.0f;
            cardSleeve.transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        #endregion

        #region 演出系

        /// <summary>
        /// 報酬と共に演出を行う
        /// </summary>
        /// <param name="callback"></param>
        private void showRewardAnimation(Action callback)
        {
            // When a banner is already playing the call does nothing, so its callback is never
            // invoked for the repeated request.
            if (isShowingReward == false)
            {
                isShowingReward = true;

                RewardGetObj.SetActive(true);
                // The background starts squashed to 1 percent height and grows to full size over
                // 0.3 seconds while the banner fades in.
                RewardGetBG.transform.localScale = new Vector3(1, 0.01f, 1);

                TweenScale.Begin(RewardGetBG, RANDOM_TIMER_RANGE, Vector3.one);

                RewardGetObj.GetComponent<UISprite>().alpha = 0;

                TweenAlpha ta = TweenAlpha.Begin(RewardGetObj, 0.5f, 1);
                ta.SetOnFinished(() =>
                {
                    // The second tween runs from 1 to 1 and so only holds the banner on screen for
                    // 2 seconds; it is then hidden and the callback runs, about 2.5 seconds after
                    // the start.
                    ta = TweenAlpha.Begin(RewardGetObj, 2.0f, 1);
                    ta.SetOnFinished(() =>
                    {
                        if (isShowingReward)
                        {
                            isShowingReward = false;
                            RewardGetObj.SetActive(false);
                            callback();
                        }
                    });
                });
            }
        }

        /// <summary>
        /// カードめくり演出
        /// </summary>
        private void showAnimation()
        {
            // Resets the sleeve pose and tweens it from no rotation to (30, 40, 0) over 0.5
            // seconds with ease-in, the flip that precedes the detail view.
            isShowingAnimation = true;

            cardSleeve.transform.localScale = new Vector3(80, 80, 80);
            cardSleeve.transform.localPosition = Vector3.back * 200.0f;
            cardSleeve.transform.rotation = Quaternion.Euler(0, 0, 0);

            TweenRotation tr = TweenRotation.Begin(cardSleeve, 0.5f, Quaternion.Euler(30, 40, 0));
            tr.method = UITweener.Method.EaseIn;
            tr.from = Vector3.zero;

            tr.SetOnFinished(() =>
            {
                // Setting isShowAnimation before updateUI makes it hide the card and build the
                // reward detail and grid.
                isShowAnimation = true;

                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MYPAGE_EVOLVE);

                GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MYPAGE_EVO_1);
                // Stopping the effect before starting it makes a repeated flip restart it instead
                // of stacking a second copy.
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MYPAGE_EVO_1, new Vector3(0.0f, 0.0f, 0.0f));

                cardSleeve.transform.localScale = new Vector3(80, 80, 80);
                cardSleeve.transform.localPosition = Vector3.back * 200.0f;
                cardSleeve.transform.rotation = Quaternion.Euler(0, 0, 0);

                updateUI();

                // Hides the next-reward panel and the bottom bar and shifts them left by 403.93
                // and down by 175, ready to slide back in.
                NextRewardObj.GetComponent<UISprite>().alpha = 0;
                BonusBottomObj.GetComponent<UISprite>().alpha = 0;

                NextRewardObj.transform.localPosition += Vector3.left * 403.93f;
                BonusBottomObj.transform.localPosition += Vector3.down * 175;

                nextSelectEffect.SetActive(false);
                selectEffect.SetActive(false);

                // The alpha is already 0, so this tween acts only as a 0.5-second pause before the
                // 0.1-second slide and fade back in.
                TweenAlpha ta1 = TweenAlpha.Begin(BonusBottomObj, 0.5f, 0);
                ta1.SetOnFinished(() =>
                {
                    ta1 = TweenAlpha.Begin(BonusBottomObj, 0.1f, 1);
                    TweenAlpha.Begin(NextRewardObj, 0.1f, 1);
                    TweenPosition.Begin(NextRewardObj, 0.1f, nextObjPos);
                    TweenPosition.Begin(BonusBottomObj, 0.1f, Vector3.zero)
                        .SetOnFinished(() =>
                        {
                            // onClickGet may have cleared isShowingAnimation while the tweens ran;
                            // in that case this callback leaves selectEffect and the flag as they
                            // are.
                            if (isShowingAnimation)
                            {
                                selectEffect.SetActive(true);
                                isShowingAnimation = false;
                            }
                        });
                });

            });
        }
        #endregion

        #region UI設定

        /// <summary>
        /// Redraws the page for the bonus selected by curIndex, either as the spinning card or,
        /// once isShowAnimation is set, as the reward detail and grid.
        /// </summary>
        private void updateUI()
        {
            ResourcesManager res = Cute.Toolbox.ResourcesManager;

            // BG・タイトル系 
            int index = 0;
            string bgPath = "";
            List<Reward> rewards;

            int charaId = 0;

            if (curIndex == 0)
            {
                bgPath = res.GetAssetTypePath(newLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background);

                TxtTitle.text = newLoginBonus.Title;
                TxtTitleSub.text = newLoginBonus.TitleSub;

                rewards = newLoginBonus.RewardList;

                // ThisTimeRewardIndex is zero-based: the on-screen day number is index + 1, and
                // rewards[index] must exist.
                index = newLoginBonus.ThisTimeRewardIndex;

                charaId = newLoginBonus.CharaID;
            }
            else if (curIndex == 1)
            {
                bgPath = res.GetAssetTypePath(normalLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background);

                TxtTitle.text = normalLoginBonus.Title;
                TxtTitleSub.text = normalLoginBonus.TitleSub;

                rewards = normalLoginBonus.RewardList;

                index = normalLoginBonus.ThisTimeRewardIndex;
                charaId = normalLoginBonus.CharaID;
            }
            else
            {
                bgPath = res.GetAssetTypePath(specialLoginBonus.BgImageName, ResourcesManager.AssetLoadPathType.Background);

                TxtTitle.text = specialLoginBonus.Title;
                TxtTitleSub.text = specialLoginBonus.TitleSub;

                rewards = specialLoginBonus.RewardList;

                index = specialLoginBonus.ThisTimeRewardIndex;

                charaId = specialLoginBonus.CharaID;
            }

            // Loaded synchronously; after loadResources the background is already in the loaded
            // group.
            TexBG.mainTexture = res.LoadObject(bgPath, true, false) as Texture;

            // ボタン設定
            {
                // The reward granted this time is flagged as new in the emblem, degree or sleeve
                // master; other goods types are not flagged. This happens on every call, not only
                // once.
                var UserGoodsData = rewards[index].UserGoodsData;
                var UserGoodsID = UserGoodsData.Id;
                var UserGoodsType = UserGoodsData.GoodsType;

                switch (UserGoodsType)
                {
                    case UserGoods.Type.Emblem:
                        Data.Master.EmblemMgr.SetNew(UserGoodsID);
                        break;

                    case UserGoods.Type.Degree:
                        Data.Master.DegreeMgr.SetNew((int)UserGoodsID);
                        break;

                    case UserGoods.Type.Sleeve:
                        Data.Master.SleeveMgr.SetNew(UserGoodsID);
                        break;

                    default:
                        break;

                }
            }

            // カード読み込み処理
            if (isShowAnimation == false)
            {
                // Before the flip, only the card view is shown.
                CardParent.SetActive(true);
                DetailParent.SetActive(false);
            }
            else
            {
                CardParent.SetActive(false);
                DetailParent.SetActive(true);

                Reward curReward = rewards[index];

                TxtCurRewardNum.text = curReward.num.ToString();

                TexCurReward.mainTexture = res.LoadObject(res.GetAssetTypePath(curReward.UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item), true, false) as Texture;

                // The click hint gets the one-based day number filled in.
                TxtClickDes.text = Data.SystemText.Get("Nt_LoginBonus_002", (index + 1).ToString());

                TxtRewardGet.text = Data.SystemText.Get("Mail_0021") + "\n" + curReward.UserGoodsData.Name + "×" + curReward.num;

                // 一つ先の報酬 Displayがtrueにある
                Reward nextReward = null;
                int nextDay = 0;
                // Finds the first reward after today's that has display set; nextDay is one-based,
                // so with index 2, rewards[3] hidden and rewards[4] shown, nextDay is 5. With none
                // found, the panel is hidden.
                for (int i = index + 1; i < rewards.Count; i++)
                {
                    if(rewards[i].display)
                    {
                        nextReward = rewards[i];
                        nextDay = (i + 1);
                        break;
                    }
                }

                if (nextReward == null)
                {
                    NextRewardObj.SetActive(false);
                }
                else
                {
                    NextRewardObj.SetActive(true);

                    TxtNextDay.text = nextDay.ToString();

                    TexNextReward.mainTexture = res.LoadObject(res.GetAssetTypePath(nextReward.UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item), true, false) as Texture;

                    // The character profile is shown behind the next reward only when the bonus
                    // has a positive CharaID.
                    if (charaId > 0)
                    {
                        TexNextBG.gameObject.SetActive(true);

                        TexNextBG.mainTexture = res.LoadObject(res.GetAssetTypePath("class_" + charaId.ToString("00") + "_profile", ResourcesManager.AssetLoadPathType.ClassCharaProfile), true, false) as Texture;
                    }
                    else
                    {
                        TexNextBG.gameObject.SetActive(false);
                    }

                    TxtNextRewardNum.text = nextReward.num.ToString();
                }

                // リワード設定
                int childCnt = GridReward.transform.childCount;

                // All cells are hidden first, so cells left over from a longer reward list do not
                // stay visible.
                for (int i = 0; i < childCnt; i++)
                {
                    GridReward.transform.GetChild(i).gameObject.SetActive(false);
                }

                // The marker is moved back to this object before the cells are reassigned;
                // updateItem reattaches it to the current cell.
                selectEffect.transform.parent = this.transform;

                for (int i = 1; i <= rewards.Count; i++)
                {
                    int idx = i - 1;

                    Reward reward = rewards[idx];

                    GameObject rewardObj;

                    // The loop counts from 1, so existing children from index 1 upward are reused
                    // and child 0 never is. With 4 children and 7 rewards, children 1 to 3 are
                    // reused and 4 new cells are made from ItemReward.
                    if (i < childCnt)
                    {
                        rewardObj = GridReward.transform.GetChild(i).gameObject;
                    }
                    else
                    {
                        rewardObj = NGUITools.AddChild(GridReward.gameObject, ItemReward);
                    }

                    // Each cell is named after its one-based day number.
                    rewardObj.name = i.ToString();
                    rewardObj.SetActive(true);

                    updateItem(rewardObj.transform, reward, idx);
                }

                // Lays out the cells and resets the scroll view before the scroll target is set,
                // so that the target applies to the new layout.
                GridReward.Reposition();
                ScrollView.ResetPosition();

                // Aims the bar at today's cell in jump mode, snapping near-edge values. With 10
                // rewards, index 2 gives 0.3, index 0 gives 0.1 and snaps to 0, and index 8 gives
                // 0.9 and snaps to 1.
                scrollingType = 1;
                scrollValue = ((float)(index + 1) / rewards.Count);

                if (scrollValue >= 0.9f)
                {
                    scrollValue = 1;
                }
                else if (scrollValue <= 0.1f)
                {
                    scrollValue = 0;
                }
            }

        }

        /// <summary>
        /// Fills one reward cell; the cell must have children named "img", "txtDay", "txtNum" and
        /// "txtGet".
        /// </summary>
        private void updateItem(Transform parent, Reward info, int index)
        {
            ResourcesManager res = Cute.Toolbox.ResourcesManager;

            UITexture img = parent.Find("img").GetComponent<UITexture>();
            UILabel day = parent.Find("txtDay").GetComponent<UILabel>();
            UILabel num = parent.Find("txtNum").GetComponent<UILabel>();
            GameObject getter = parent.Find("txtGet").gameObject;
            var sysText = Data.SystemText;

            img.mainTexture = res.LoadObject(res.GetAssetTypePath(info.UserGoodsData.ThumbnailNt, ResourcesManager.AssetLoadPathType.Item), true, false) as Texture;

            day.text = sysText.Get("Nt_LoginBonus_001", (index + 1).ToString());
            num.text = info.num.ToString();

            int thisTimeReward = 0;

            // Reads the same ThisTimeRewardIndex that updateUI used, again chosen by curIndex.
            if (curIndex == 0)
            {
                thisTimeReward = newLoginBonus.ThisTimeRewardIndex;
            }
            else if (curIndex == 1)
            {
                thisTimeReward = normalLoginBonus.ThisTimeRewardIndex;
            }
            else
            {
                thisTimeReward = specialLoginBonus.ThisTimeRewardIndex;
            }

            // Rewards before today's are greyed out and marked as received; today's and later ones
            // keep full colour.
            if (index < thisTimeReward)
            {
                getter.SetActive(true);
                img.color = Color.gray;
            }
            else
            {
                getter.SetActive(false);
                img.color = Color.white;

            }

            // Only today's cell gets the marker and a click handler; the handler is removed from
            // every other cell, so a reused cell cannot keep a stale one.
            if (index == thisTimeReward)
            {
                selectEffect.transform.parent = parent;
                selectEffect.transform.position = parent.position;

                selectEffect.SetActive(true);

                UIEventListener.Get(img.gameObject).onClick = onClickGet;
            }
            else
            {
                UIEventListener.Get(img.gameObject).onClick = null;
            }
        }

        #endregion

        #region その他

        /// <summary>
        /// Called once from Start on the new-style path; besides today's grid cell, tapping the
        /// current-reward texture also claims the reward.
        /// </summary>
        private void initEventListener()
        {
            UIEventListener.Get(TexCurReward.gameObject).onClick = onClickGet;
            UIEventListener.Get(BtnLeft).onClick = onClickScrollLeft;
            UIEventListener.Get(BtnRight).onClick = onClickScrollRight;
            UIEventListener.Get(BtnDrag).onClick = onClickDrag;
            UIEventListener.Get(CardParent).onClick = onClickCard;

            EventDelegate.Add(Scrollbar.onChange, onScrollChange);

            Scrollbar.onDragFinished = OnDragFinished;
        }

        /// <summary>
        /// ドラッグ終わった
        /// </summary>
        private void OnDragFinished()
        {
            // スクロール音
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            // カードが移動するやつ
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DECK_CARD_MOVE_OUT);
            GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_CARDLIST_REVERSE);
        }

        /// <summary>
        /// Targets one bar length to the left, clamped at 0, in stepped mode; for example, value
        /// 0.5 and barSize 0.2 give 0.3. The right button mirrors this, clamped at 1.
        /// </summary>
        private void onClickScrollLeft(GameObject btn)
        {
            scrollingType = 2;
            scrollValue = Mathf.Max(0, Scrollbar.value - Scrollbar.barSize);
        }

        private void onClickScrollRight(GameObject btn)
        {
            scrollingType = 2;
            scrollValue = Mathf.Min(1, Scrollbar.value + Scrollbar.barSize);
        }

        /// <summary>
        /// Cancels any automatic scroll so Update does not pull against the user's drag.
        /// </summary>
        private void onClickDrag(GameObject btn)
        {
            scrollingType = 0;
        }

        private void onClickCard(GameObject btn)
        {
            // Taps during a running flip are ignored, so the flip cannot restart midway.
            if (isShowingAnimation == false)
            {
                showAnimation();
            }
        }

        private void onScrollChange()
        {
            if (isShowingAnimation == false)
            {
                // When the marker is within 0.25 world units of either arrow button, it is moved
                // to the "Default" layer, otherwise to "FrontUI", including all its children.
                float differenceMax = selectEffect.transform.position.x - BtnLeft.transform.position.x;
                float differenceMin = BtnRight.transform.position.x - selectEffect.transform.position.x;
                float diff = 0.25f;
                if (differenceMax <= diff || differenceMin <= diff)
                {
                    selectEffect.SetLayer(LayerMask.NameToLayer("Default"), true); 
                }
                else
                {
                    selectEffect.SetLayer(LayerMask.NameToLayer("FrontUI"), true);
                }
            }
            
            float value = Scrollbar.value;
           
            // Each arrow is hidden at its end of the range, using a 0.01 margin.
            if (value >= 0.99f)
            {
                BtnRight.SetActive(false);
            }
            else
            {
                BtnRight.SetActive(true);
            }

            if (value <= 0.01f)
            {
                BtnLeft.SetActive(false);
            }
            else
            {
                BtnLeft.SetActive(true);
            }
        }

        private void onClickGet(GameObject btn)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.LOGIN_BONUS_STAMP_NEXT);

            // Puts the next-reward panel and bottom bar straight back in their resting state,
            // cutting short any slide-in from showAnimation.
            NextRewardObj.GetComponent<UISprite>().alpha = 1;
            BonusBottomObj.GetComponent<UISprite>().alpha = 1;

            NextRewardObj.transform.localPosition = nextObjPos;
            BonusBottomObj.transform.localPosition = Vector3.zero;

            selectEffect.SetActive(true);
            // Clearing the flag here keeps the pending tween callback in showAnimation from acting
            // again, and restarts the card wobble.
            isShowingAnimation = false;

            showRewardAnimation(onRewardGet);
        }

        private void onRewardGet()
        {
            // Moves on from new to normal, or to special when normal is absent, and from normal to
            // special. With new and special present but not normal, curIndex goes from 0 to 2, and
            // the next call takes the else branch.
            if ((curIndex == 0 && (normalLoginBonus != null || _isExistSpecial)) || (curIndex == 1 && _isExistSpecial))
            {
                curIndex = (curIndex == 0 && normalLoginBonus != null) ? 1 : 2;
                // Returns to card view for the next bonus, rebuilds its sleeve, fades in and
                // starts the flip automatically.
                isShowAnimation = false;
                loadCardObj();
                updateUI();

                showBlackScreen(() =>
                {
                    showAnimation();
                });
            }
            else
            {
                // When the first special entry or the normal bonus exists with DisplayType 0, the
                // legacy screen is enabled and started through onFirstStart instead of leaving for
                // MyPage.
                if ((Data.Load.data.SpecialLoginBonusDataList.Count > 0 && Data.Load.data.SpecialLoginBonusDataList[0] != null && Data.Load.data.SpecialLoginBonusDataList[0].DisplayType == 0)
                    || (Data.Load.data.NormalLoginBonusData != null && Data.Load.data.NormalLoginBonusData.DisplayType == 0))
                {
                    NewTypeObj.SetActive(false);
                    OldTypeObj.SetActive(true);
                    LoginBonusUI ui = OldTypeObj.transform.parent.GetComponent<LoginBonusUI>();
                    ui.enabled = true;

                    ui.onFirstStart();

                    showBlackScreen(() =>
                    {
                        
                    });

                    // Returns early so the MyPage transition below is skipped once the legacy
                    // screen has taken over.
                    return;
                }

                // With no further bonus and no legacy screen needed, the login bonus flow ends on
                // MyPage.
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
            }
        }

        #endregion
    }
}
