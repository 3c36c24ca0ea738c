/*
 * Controls the round switch button beside the chapter list and its up and down arrows. The body
 * and arrow sprite names follow whether the list is visible and whether each scroll direction is
 * open. Each UpdateArrowAlpha call advances a fade of the enabled arrows between 0 and 1 by frame
 * time. During a drag, the body tilts when the list is scrolled past its ends, and
 * ResetRotationOnScroll springs it back to zero. IsScrollUpEnable and IsScrollDownEnable are set
 * from outside and read by the arrow updates.
 */
using Cute;

namespace Wizard
{
    using UnityEngine;

    public class ChapterSelectSphere : MonoBehaviour
    {
        // 箭头动画速度
        private const float ARROW_ANIMATION_SPEED = 1.0f;
        // 小球图片旋转的安定系数（数值越小越激动）
        public const float SCROLL_ROTATE_REVISION = 7f;

        // 切换按钮
        [SerializeField] private UIButton _button;
        // 小球切换图片
        [SerializeField] private UISprite _bodySprite;
        // 箭头图片（DOWN）
        [SerializeField] private UISprite _arrowDownSprite;
        // 箭头图片（UP）
        [SerializeField] private UISprite _arrowUpSprite;

        // 箭头图像的透明度
        private float _arrowAlpha = 1.0f;
        // 箭头渐变的方向（true:DOWN/false:UP）
        private bool _isArrowAlphaDown = true;

        public System.Action OnClick { get; set; }
        public bool IsScrollUpEnable { get; set; }
        public bool IsScrollDownEnable { get; set; }

        private void Start()
        {
            _button.onClick.Add(new EventDelegate(() => { EventExtension.Call(OnClick); }));
        }

        /// <summary>
        /// 章节选择表示/非表示时的更员
        /// </summary>
        /// <param name="isChapterSelectVisible">章节选择栏是否表示</param>
        /// <param name="isSelectEnable">章节选择栏的可/否</param>
        public void UpdateChapterSelectStatus(bool isChapterSelectVisible, bool isSelectEnable)
        {
            // The visibility flag is passed inverted, so the 03 body sprite appears only while the
            // list is hidden and switching is enabled; every other case uses 01.
            _bodySprite.spriteName = GetBodySpriteName(!isChapterSelectVisible, isSelectEnable);

            // 箭头更新
            _arrowUpSprite.spriteName = GetArrowSpriteName(isChapterSelectVisible, IsScrollUpEnable);
            _arrowDownSprite.spriteName = GetArrowSpriteName(isChapterSelectVisible, IsScrollDownEnable);
            // Arrows use the fading alpha only while the list is visible and their direction can
            // scroll; otherwise they are drawn opaque.
            _arrowUpSprite.alpha = (isChapterSelectVisible && IsScrollUpEnable) ? _arrowAlpha : 1f;
            _arrowDownSprite.alpha = (isChapterSelectVisible && IsScrollDownEnable) ? _arrowAlpha : 1f;
        }

        /// <summary>
        /// 章节被选择时进行章节选择栏表示设置更新
        /// </summary>
        public void OnSelectChapter(bool isChapterSelectEnable)
        {
            _arrowUpSprite.spriteName = GetArrowSpriteName(isChapterSelectEnable, IsScrollUpEnable);
            _arrowDownSprite.spriteName = GetArrowSpriteName(isChapterSelectEnable, IsScrollDownEnable);
            // Unlike UpdateChapterSelectStatus, the alpha here depends only on the scroll flag.
            _arrowUpSprite.alpha = (IsScrollUpEnable) ? _arrowAlpha : 1f;
            _arrowDownSprite.alpha = (IsScrollDownEnable) ? _arrowAlpha : 1f;
        }

        /// <summary>
        /// 更新箭头的透明度
        /// </summary>
        public void UpdateArrowAlpha()
        {
            // At speed 1, a fade from 1 to 0 takes about a second. On reaching an end, the value
            // is clamped and the direction flips, giving roughly a two-second cycle.
            if (UpdatePingPongByDeltaTime(ref _arrowAlpha, 0.0f, 1.0f, ARROW_ANIMATION_SPEED, _isArrowAlphaDown))
            {
                _isArrowAlphaDown = !_isArrowAlphaDown;
            }

            if (IsScrollUpEnable)
            {
                _arrowUpSprite.alpha = _arrowAlpha;
            }
            if (IsScrollDownEnable)
            {
                _arrowDownSprite.alpha = _arrowAlpha;
            }
        }

        /// <summary>
        /// 基于章节选择栏的滚动，让小球图像呈现摇晃状态
        /// </summary>
        /// <param name="areaY">章节选择区域的Y位置</param>
        public void UpdateRotationOnScroll(float areaY, int chapterCount)
        {
            // Running tweens are stopped first, so an unfinished elastic reset does not fight the
            // scroll-driven rotation.
            iTween.Stop(_bodySprite.gameObject);

            // 在章节滚动栏到达上限/底限时，小球图片不会摇晃到那么远，而是在上限下限附近摇晃
            float rotation = 0;
            const float chapterSize = 80f;
            const float copasysize = 50f;
            // Example with 10 chapters, where the limit is 750: areaY 820 gives (750 - 820) / 7 *
            // -1 = 10, areaY -120 gives about -17.1, and anything above -50 and below 750 gives 0.
            if (areaY >= chapterCount * chapterSize - copasysize)
            {
                rotation = chapterCount * chapterSize - copasysize - areaY;
                rotation /= ChapterSelectSphere.SCROLL_ROTATE_REVISION;
                rotation *= -1;
            }
            else if (areaY <= -copasysize)
            {
                rotation = areaY;
                rotation /= ChapterSelectSphere.SCROLL_ROTATE_REVISION;
            }

            iTween.RotateUpdate(_bodySprite.gameObject, new Vector3(0, 0, rotation), 0.2f);
        }

        /// <summary>
        /// 章节滚动栏结束Drag时，重新将小球图片从安定位置转移到安定位置
        /// </summary>
        public void ResetRotationOnScroll()
        {
            iTween.Init(_bodySprite.gameObject);
            // Springs the body back to z = 0 over 1.35 seconds with an elastic ease-out, so it
            // overshoots before settling.
            iTween.RotateTo(_bodySprite.gameObject, iTween.Hash(new object[] { "z", 0, "time", 1.35f, "easetype", iTween.EaseType.easeOutElastic }));
        }

        // 根据章节选择状态返回需要显示的箭头图片名
        private string GetArrowSpriteName(bool isChapterSelectEnable, bool isscrollenable)
        {
            // While selection is enabled, 01 marks a direction that can scroll and 02 one that
            // cannot; 03 is used whenever selection is disabled.
            if (isChapterSelectEnable)
            {
                if (isscrollenable)
                {
                    return "arrow_jog_01";
                }
                else
                {
                    return "arrow_jog_02";
                }
            }
            else
            {
                return "arrow_jog_03";
            }
        }

        // 根据章节选择状态返回需要显示的小球图片名
        private string GetBodySpriteName(bool isChapterSelectEnable, bool isChapterListSwitchEnable)
        {
            if (isChapterListSwitchEnable)
            {
                if (isChapterSelectEnable)
                {
                    return "nt_btn_jog_03_core";
                }
                else
                {
                    return "nt_btn_jog_01_core";
                }
            }
            else
            {
                return "nt_btn_jog_01_core";
            }
        }

        /// <summary>
        /// Moves val by speed times frame time toward min or max depending on isdown, clamps at the
        /// bound, and returns true only on the call that reaches it.
        /// </summary>
        private static bool UpdatePingPongByDeltaTime(ref float val, float min, float max, float speed, bool isdown)
        {
            bool isend = false;
            if (isdown)
            {
                val -= speed * Time.deltaTime;

                if (val < min)
                {
                    val = min;
                    isend = true;
                }
            }
            else
            {
                val += speed * Time.deltaTime;

                if (val > max)
                {
                    val = max;
                    isend = true;
                }
            }

            return isend;
        }
    }
}
