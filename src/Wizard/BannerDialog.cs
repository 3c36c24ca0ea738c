/*
 * Runs a banner carousel with two texture slots that take turns: the next banner is put into the
 * hidden slot one content width to the left or right, and UICenterOnChild animates it to the
 * centre. Init must run before anything moves, since Update waits for _isCreateEnd. Paging comes
 * from drags, the arrow buttons or a five-second timer, and the index wraps at both ends. Each
 * page change also updates the dialog title and the indicator toggles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// イベントセレクターのバナーのスクロール処理
    /// </summary>
    public class BannerDialog : MonoBehaviour
    {
        // コンテンツの大きさ
        [SerializeField] int _widthContentSize = 830;

        // View領域をドラックしたと判定する角度
        const float DRAG_DEGREE = 70;
        // 自動スクロールする時間
        const float AUTO_SCROLL_TIME = 5;

        /// <summary>
        /// Centers the slot that ChangePage selects; its onFinished callback clears _isAnimation.
        /// </summary>
        [SerializeField]
        UICenterOnChild _uiCenterOnChild;
        [SerializeField]
        UITexture _bannerObj_1;
        [SerializeField]
        UITexture _bannerObj_2;
        [SerializeField]
        BoxCollider _flickCollider;
        [SerializeField]
        BoxCollider _leftButton;
        [SerializeField]
        BoxCollider _rightButton;
        [SerializeField]
        UIToggle indicatorBase;

        /// <summary>
        /// The slot now centred; the other slot is the one ChangePage fills next.
        /// </summary>
        UITexture _currentBannerObj;
        int _currentTextureIndex;
        List<Texture> _listBannerTexture;
        /// <summary>
        /// Set by ChangePage and cleared when centring finishes. Drags and the auto-scroll timer
        /// wait on it; the arrow buttons do not check it.
        /// </summary>
        bool _isAnimation;
        List<string> _bannerTitleList;
        List<UIToggle> _indicatorList = new List<UIToggle>();
        DialogBase _dialog;
        /// <summary>
        /// Seconds since the last page change; ChangePage resets it.
        /// </summary>
        float _autoScrollTimer;
        /// <summary>
        /// Guards Update, which reads _listBannerTexture, until Init has assigned it.
        /// </summary>
        bool _isCreateEnd;

        // Framework method.

        void Start()
        {
            // Drag deltas from the flick area go to OnDragPanel; the arrow colliders page
            // directly.
            UIEventListener.Get(_flickCollider.gameObject).onDrag += OnDragPanel;
            // バナー右ボタン押下.
            UIEventListener.Get(_rightButton.gameObject).onClick += delegate (GameObject g)
            {
                NextPage();
            };
            // バナー左ボタン押下.
            UIEventListener.Get(_leftButton.gameObject).onClick += delegate (GameObject g)
            {
                PrevPage();
            };
        }

        void Update()
        {
            // 自動スクロール.
            if (_isCreateEnd && _listBannerTexture.Count > 1 && !_isAnimation)
            {
                // Counts only while more than one banner exists and no animation runs. At 60
                // frames per second a page turns after about 300 frames, and NextPage resets the
                // count.
                _autoScrollTimer += Time.deltaTime;
                if (_autoScrollTimer >= AUTO_SCROLL_TIME)
                {
                    NextPage();
                }
            }
        }


        // Public method.
        public void Init(List<Texture> bannerTextureList, List<string> bannerTitleList, DialogBase dialog)
        {
            // The title list is indexed with the same page index, so it needs at least as many
            // entries as the texture list.
            _listBannerTexture = bannerTextureList;
            _currentTextureIndex = 0;
            _currentBannerObj = _bannerObj_1;
            _bannerTitleList = bannerTitleList;
            _dialog = dialog;

            _uiCenterOnChild.onFinished = delegate ()
            {
                _isAnimation = false;
            };

            // 最初の時はbanner1来るように.
            _bannerObj_1.transform.localPosition = Vector3.zero;
            // The first slot starts centred and the second waits one width to the right.
            _bannerObj_2.transform.localPosition = new Vector3(_widthContentSize, 0f, 0f);

            GameObject indicatorParent = indicatorBase.transform.parent.gameObject;
            // With a single banner there is no paging, so the indicators, arrows and second slot
            // are hidden.
            if (_listBannerTexture.Count <= 1)
            {
                indicatorParent.SetActive(false);
                _rightButton.gameObject.SetActive(false);
                _leftButton.gameObject.SetActive(false);
                _bannerObj_2.gameObject.SetActive(false);
            }
            else
            {
                indicatorParent.SetActive(true);
                _rightButton.gameObject.SetActive(true);
                _leftButton.gameObject.SetActive(true);
                // indicatorBase itself is the first indicator and clones are added for the rest; 4
                // banners give the base plus 3 clones.
                _indicatorList.Add(indicatorBase);
                for (int i = 1; i < _listBannerTexture.Count; i++)
                {
                    var indicatorObj = NGUITools.AddChild(indicatorParent, indicatorBase.gameObject);
                    _indicatorList.Add(indicatorObj.GetComponent<UIToggle>());
                }
                indicatorParent.GetComponent<UIGrid>().Reposition();
                UpdateIndicator(_currentTextureIndex);
            }

            // Only the first slot gets a texture now; the other is filled when a page change
            // happens.
            _bannerObj_1.mainTexture = _listBannerTexture[_currentTextureIndex];

            UpdateDialogTitle(_currentTextureIndex);
            _isCreateEnd = true;
        }

        // private method

        void OnDragPanel(GameObject obj, Vector2 dir)
        {
            if (_isAnimation)
            {
                // アニメーション中は処理しない.
                return;
            }

            // Only the x component of the drag delta counts. A delta of 70 or more pages back, -70
            // or less pages forward, and anything in between is ignored.
            if (dir.x >= DRAG_DEGREE)
            {
                // 前のページへ.
                PrevPage();
            }
            else if (dir.x <= -DRAG_DEGREE)
            {
                // 次のページへ.
                NextPage();
            }
        }

        void NextPage()
        {
            ChangePage(_currentTextureIndex + 1);
        }

        void PrevPage()
        {
            ChangePage(_currentTextureIndex - 1);
        }

        void ChangePage(int index)
        {
            // NextPage and PrevPage always pass a different index, so this only stops an unchanged
            // index.
            if (_currentTextureIndex == index)
            {
                return;
            }
            if (_listBannerTexture.Count <= 1)
            {
                return;
            }

            // SE 再生.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            // 自動スクロールのカウントをリセットする.
            _autoScrollTimer = 0f;

            int changeIndex = index;
            // Wraps around: with 3 banners, index 3 becomes 0 and index -1 becomes 2.
            if (_listBannerTexture.Count <= index)
            {
                // バナーサイズより大きい時は、インデックスを0番目にする.
                changeIndex = 0;
            }
            else if (index < 0)
            {
                // 0未満の時はバナーの末尾にする.
                changeIndex = _listBannerTexture.Count - 1;
            }

            var prepareBanner = _currentBannerObj == _bannerObj_1 ? _bannerObj_2 : _bannerObj_1;

            Vector3 tmp = _currentBannerObj.transform.localPosition;
            // Direction comes from the raw index before wrapping, so going from 2 to index 3,
            // which becomes 0, still slides in from the right.
            if (_currentTextureIndex > index)
            {
                tmp.x -= _widthContentSize;
            }
            else
            {
                tmp.x += _widthContentSize;
            }
            // Placed relative to the current slot, so positions keep growing: after three forward
            // steps the centred slot sits at 3 × 830.
            prepareBanner.transform.localPosition = tmp;
            // 次に表示するテクスチャをセット.
            prepareBanner.mainTexture = _listBannerTexture[changeIndex];

            _uiCenterOnChild.CenterOn(prepareBanner.transform);
            _isAnimation = true;

            // Updated at once, before the animation finishes, so later calls compute from the new
            // page.
            _currentTextureIndex = changeIndex;
            _currentBannerObj = prepareBanner;

            UpdateDialogTitle(changeIndex);
            UpdateIndicator(_currentTextureIndex);
        }

        void UpdateDialogTitle(int index)
        {
            // With no dialog or no title list, the title is left unchanged.
            if (_dialog != null && _bannerTitleList != null)
            {
                _dialog.SetTitleLabel(_bannerTitleList[index]);
            }
        }

        void UpdateIndicator(int index)
        {
            // Only switches the chosen toggle on; with a single indicator nothing is done.
            if (_indicatorList.Count > 1)
            {
                _indicatorList[index].value = true;
            }
        }
    }
}
