/*
 * Drives one entry of the chapter list. SetChapterData loads the header image and title and
 * records the chapter. UpdateSelectStatus is then called repeatedly with the current selection to
 * set alpha, draw depth, masks, scale and an x position that curves with the scroll offset.
 * SetChapterData must come first, because UpdateSelectStatus reads the stored chapter data. Taps
 * are forwarded to OnClick. OnStartClearEffect and OnFinishClearEffect hide and reveal the clear
 * label around an external animation.
 */
namespace Wizard
{
    using UnityEngine;
    using Cute;

    public class ChapterSelectButton : MonoBehaviour
    {
        // 章节被选中时的大小
        private const float CHAPTERLIST_SCALE_ACTIVE = 1f;
        // 章节未被选中时的大小
        private const float CHAPTERLIST_SCALE_NOTACTIVE = 0.75f;
        // 章节被选中时的透明度
        private const float CHAPTERLIST_ALPHA_ACTIVE = 1f;
        // 章节未被选定时的透明度
        private const float CHAPTERLIST_ALPHA_NOTACTIVE = 0.85f;
        // 章节被选中的顺位
        private const int CHAPTERLIST_DEPTH_ACTIVE = 4;
        // 章节未被选中的顺位
        private const int CHAPTERLIST_DEPTH_NOTACTIVE = 3;
        // 未Select-章节的X位置（INCIRCLE）
        private const float CHAPTERLIST_X_IN_CIRCLE = 190f;
        // 未Select-章节的X位置（OUTCIRCLE）
        private const float CHAPTERLIST_X_OUT_CIRCLE = 530f;
        // 章节标题文字区域宽度（Width）
        private const float CHAPTER_TITLE_WIDTH = 324f;

        // 按钮
        [SerializeField] private UIButton _button;
        // 未Select章节时的盖子
        [SerializeField] private UISprite _notSelectMask;
        // 报酬获得时的盖子
        [SerializeField] private UISprite _clearMask;
        // 报酬取得时的看板
        [SerializeField] private UILabel _clearLabel;
        // 章节NO显示区域
        [SerializeField] private UILabel _chapterNo;
        // 章节名显示区域
        [SerializeField] private UILabel _chapterName;
        // 章节名的跑马灯效果
        [SerializeField] private UIMarquee _chapterNameMarquee;
        // 章节标题图片
        [SerializeField] private UITexture _bg;
        // 点击特效的显示座位
        [SerializeField] private GameObject _tapEffectLocator;

        // 拖动章节标题表示区域
        [SerializeField] private UIDragScrollView _dragScrollView;

        /// <summary>
        /// Read when the button fires, not when Start registers the handler, so it can be assigned
        /// or replaced at any time.
        /// </summary>
        public System.Action OnClick { get; set; }
        public GameObject TapEffectLocator { get { return _tapEffectLocator; } }

        private AreaSelectUI.ChapterData _chapterData;

        private void Start()
        {
            _button.onClick.Add(new EventDelegate(() => { EventExtension.Call(OnClick); }));
        }

        /// <summary>
        /// 章节标题的拖动可/否
        /// </summary>
        /// <param name="enable">Enable</param>
        public void SetScrollEnable(bool enable)
        {
            _dragScrollView.enabled = enable;
        }

        /// <summary>
        /// 章节报酬取得时看板的表示/非表示
        /// </summary>
        /// <param name="visible">是否要被表示(Active)</param>
        public void SetClearVisible(bool visible)
        {
            _clearLabel.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Story-章节もくじ-章节标题图片资源路径
        /// </summary>
        /// <param name="chapterData">章节数据</param>
        public static string GetHeaderPath(AreaSelectUI.ChapterData chapterData, bool isFetch = false)
        {
            // The background id is formatted with at least two digits: 7 gives
            // story_chapter_header_07 and 12 gives story_chapter_header_12.
            return Toolbox.ResourcesManager.GetAssetTypePath(
                $"story_chapter_header_{(chapterData.ChapterBGID):00}",
                ResourcesManager.AssetLoadPathType.StoryChapterHeader, isFetch);
        }

        // 报酬获得看板动画开始初回的处理
        public void OnStartClearEffect()
        {
            _clearLabel.gameObject.SetActive(true);
            // The label object is activated but its component is disabled, so it stays hidden
            // until OnFinishClearEffect enables it.
            _clearLabel.enabled = false;
        }

        // 报酬获得看板动画结束后的处理
        public void OnFinishClearEffect()
        {
            _clearLabel.enabled = true;
        }

        // 报酬获得看板座位
        public Transform ClearLabelTransform { get { return _clearLabel.transform; } }

        // 被报酬获得动画结束后是否被报酬获得，更新报酬获得看板显示状态
        public void UpdateClearState(AreaSelectUI.ChapterClearStatus clearState)
        {
            AreaSelectUtility.SetClearLabelColor(_clearLabel, clearState);
        }

        // 章节标题图片的显示设置，更新章节情报
        public void SetChapterData(AreaSelectUI.ChapterData chapterData, AreaSelectUI parent, UIScrollView scrollView)
        {
            _chapterData = chapterData;

            // The drag script is pointed at the list's scroll view, so dragging on a chapter
            // scrolls the whole list.
            _dragScrollView.scrollView = scrollView;
            _bg.mainTexture = Toolbox.ResourcesManager.LoadObject<Texture>(GetHeaderPath(chapterData, true));
            _bg.gameObject.SetActive(true);

            _notSelectMask.gameObject.SetActive(false);

            UpdateClearState(chapterData.ClearState);

            // The clear label appears only for chapters already played, whatever colour the clear
            // state set above.
            _clearLabel.gameObject.SetActive(chapterData.IsPlayedChapter);

            if (chapterData.IsUnderMaintenance)
            {
                // Greying the whole object would also grey the name, so its colour is saved first
                // and put back afterwards.
                var currentColor = _chapterName.color;
                UIManager.SetObjectToGrey(gameObject, true);
                _chapterName.color = currentColor;

                _chapterName.text = Data.SystemText.Get("System_0022");
                _chapterNo.text = string.Empty;
            }
            else
            {
                // No和章节名拆分成了两部分，空格符前面部分表示Chapter-No.空格符以后的部分表示章节名。
                // 另外，No和章节名的位置关系在Loc里可以变更(英语和中文等)
                string chapterTitleStory = parent.GetChapterTitleStory(AreaSelectUI.SelectStoryClassId, chapterData.ChapterID);
                // Example: "Ch.1 Departure" gives index 4, number "Ch.1 " with the space, and name
                // "Departure". With no space, IndexOf returns -1, so the number is empty and the
                // whole string becomes the name.
                int index = chapterTitleStory.IndexOf(' ');
                _chapterNo.text = chapterTitleStory.Substring(0, index + 1);
                _chapterName.text = chapterTitleStory.Substring(index + 1);
                // 章节名区域的宽度(width) = 章节标题区域的宽度 - No区域的宽度(width)
                _chapterNameMarquee.SetWidthOfNeedsToScroll(CHAPTER_TITLE_WIDTH - _chapterNo.width);
                _chapterNameMarquee.Reset();
            }
        }

        // 基于章节选择情报，更新章节标题（image）的显示状态
        public void UpdateSelectStatus(int SelectChapterIndex, int selfIndex, AreaSelectUI parent, bool isinterpscale, UIScrollView scrollView)
        {
            // The selected chapter gets depth 4 and full alpha; every other chapter gets depth 3
            // and alpha 0.85.
            bool isSelect = (selfIndex == SelectChapterIndex);
            int depthvalue = 0;
            float alphavalue = 0.0f;

            if (isSelect)
            {
                depthvalue = CHAPTERLIST_DEPTH_ACTIVE;
                alphavalue = CHAPTERLIST_ALPHA_ACTIVE;
            }
            else
            {
                depthvalue = CHAPTERLIST_DEPTH_NOTACTIVE;
                alphavalue = CHAPTERLIST_ALPHA_NOTACTIVE;
            }

            var isUseChapterListClearedMask = parent.IsUseChapterListClearedMask;
            var isCleared = _chapterData.IsCleared;
            var clearMaskVisible = isUseChapterListClearedMask && isCleared;

            // Maintenance chapters skip the tint, so the grey applied in SetChapterData is not
            // overwritten.
            if (!_chapterData.IsUnderMaintenance)
            {
                var argb = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                argb.a = alphavalue;

                _bg.color = argb;
                _notSelectMask.color = argb;
                _chapterNo.color = argb;
                _chapterName.color = argb;
                _clearLabel.color = argb;
            }
            // Toggling only on change keeps the marquee from being restarted on every call.
            if (_bg.gameObject.activeSelf != isSelect)
            {
                _bg.gameObject.SetActive(isSelect);
                SetMarqueeEnable(isSelect);
            }
            if (_notSelectMask.gameObject.activeSelf == isSelect)
            {
                _notSelectMask.gameObject.SetActive(!isSelect);
            }
            if (_clearMask.gameObject.activeSelf != clearMaskVisible)
            {
                _clearMask.gameObject.SetActive(clearMaskVisible);
            }

            UpdateInterpsScale(isinterpscale, isSelect);

            // 把章节标题原点画成正圆状，从章节开始指定位置(CENTERPOSITION - 8 / 2)
            Vector3 localPosition = transform.localPosition;
            // distY is the chapter's vertical distance from the scroll view origin once the scroll
            // offset is added.
            float distY = Mathf.Abs(localPosition.y + scrollView.transform.localPosition.y);
            float radius = 200;
            if (distY < radius)
            {
                // Example: distY 120 gives 200 - sqrt(40000 - 14400) = 40, scaled to 100, so x is
                // 290. distY 0 gives 190, and any distance of 200 or more jumps to 730.
                float x = radius - Mathf.Sqrt(radius * radius - distY * distY);
                x *= 2.5f;
                localPosition.x = CHAPTERLIST_X_IN_CIRCLE + x;
            }
            else
            {
                localPosition.x = CHAPTERLIST_X_OUT_CIRCLE + radius;
            }
            transform.localPosition = localPosition;

            //～所有章节select节后，出现/非表示章节标题图像～
            _bg.depth = depthvalue;
            _notSelectMask.depth = depthvalue;
        }

        // 由于出现/非出现，重复跑马图像
        public void SetMarqueeEnable(bool enable)
        {
            if (enable)
            {
                _chapterNameMarquee.StartMarquee();
            }
            else
            {
                _chapterNameMarquee.Reset();
            }
        }

        /// <summary>
        /// With interpolation, the x scale moves toward the target by Time.deltaTime per call and
        /// is clamped there, so going from 0.75 to 1 takes about a quarter second of frames. y
        /// copies x, and z is left alone.
        /// </summary>
        private void UpdateInterpsScale(bool isinterpscale, bool isSelected)
        {
            var scale = (isSelected) ? CHAPTERLIST_SCALE_ACTIVE : CHAPTERLIST_SCALE_NOTACTIVE;

            if (isinterpscale)
            {
                var local = transform.localScale;
                if (local.x < scale)
                {
                    local.x += Time.deltaTime;
                    if (local.x >= scale)
                    {
                        local.x = scale;
                    }
                }
                else if (local.x > scale)
                {
                    local.x -= Time.deltaTime;
                    if (local.x <= scale)
                    {
                        local.x = scale;
                    }
                }
                local.y = local.x;
                transform.localScale = local;
            }
            else
            {
                Vector3 localscale = transform.localScale;
                localscale.x = scale;
                localscale.y = scale;
                transform.localScale = localscale;
            }
        }
    }
}
