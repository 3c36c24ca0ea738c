/*
 * Builds a three-button format category switcher from a Resources prefab, places it on a dialog's
 * title label, and reports the chosen category through a callback. Create instantiates the prefab
 * and then runs exactly one of two setups. In Init the third button stands for PreRotation and is
 * active only while Prerelease.Status is not NONE; in InitializeFormatAndOther it stands for
 * Other. Both setups route clicks into OnClickChangeFormatBtn, which updates
 * _currentFormatCategory, swaps the _off/_on part of each button's normal sprite name, fires the
 * callback and locks all buttons for 0.4 seconds. The static helpers convert between Format and
 * FormatCategory through one shared table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary> 暫定フォーマット切替コンポーネント </summary>
    public class FormatChangeUI : MonoBehaviour
    {
        /// <summary> フォーマットカテゴリ </summary>
        public enum FormatCategory
        {
            /// <summary>
            /// Invalid has no entry in FORMAT_CATEGORY_TO_FORMAT and no case in
            /// UpdateFormatBtnSprite, so GetFormatCategoryByFormat returns it for any format
            /// outside the table.
            /// </summary>
            Invalid = 0,    // 設定無し
            Rotation = 1,   // ロテーション
            Unlimited = 2,  // Unlimited
            PreRotation = 3,    // プレローテーション
            /// <summary>
            /// Other maps to Format.Max in FORMAT_CATEGORY_TO_FORMAT, so
            /// GetFormatByFormatCategory(Other) gives Format.Max and
            /// GetFormatCategoryByFormat(Format.Max, false) gives Other.
            /// </summary>
            Other = 4, // その他
        }

        // カテゴリー内フォーマットの対応
        private static readonly Dictionary<FormatCategory, Format> FORMAT_CATEGORY_TO_FORMAT = new Dictionary<FormatCategory, Format>{
        { FormatCategory.Rotation, Format.Rotation },
        { FormatCategory.Unlimited, Format.Unlimited },
        { FormatCategory.PreRotation, Format.PreRotation },
        { FormatCategory.Other, Format.Max },
    };

        /// <summary>
        /// Center sprites, used by Init while Prerelease.Status is not NONE and always by
        /// InitializeFormatAndOther. Every sprite name here must keep its _off/_on suffix, because
        /// RenameSpriteString switches states by swapping that text.
        /// </summary>
        private const string UNLIMITED_CENTER_SPRITE_OFF = "btn_unlimited_center_off";
        private const string UNLIMITED_CENTER_SPRITE_ON = "btn_unlimited_center_on";

        /// <summary>
        /// These replace the PreRotation button's sprites only in InitializeFormatAndOther, where
        /// that button becomes the Other button.
        /// </summary>
        private const string OTHER_SPRITE_OFF = "btn_gacha_other_off";
        private const string OTHER_SPRITE_ON = "btn_gacha_other_on";

        /// <summary>
        /// Used by Init when Prerelease.Status is NONE, the case where the PreRotation button is
        /// hidden.
        /// </summary>
        private const string UNLIMITED_SPRITE_OFF = "btn_gacha_unlimited_off";
        private const string UNLIMITED_SPRITE_ON = "btn_gacha_unlimited_on";

        /// <summary> FormatChangeUIのpositionを指定するVector2 </summary>
        private static readonly Vector2 BUTTON_POSITION = new Vector3(-508f, 15f);

        /// <summary> ロテーションカテゴリボタン </summary>
        [SerializeField] private UIButton _btnRotation = null;
        /// <summary> Unlimitedカテゴリボタン </summary>
        [SerializeField] private UIButton _btnUnlimited = null;
        /// <summary> プレローテーションカテゴリボタン </summary>
        [SerializeField] private UIButton _btnPreRotation = null;
        /// <summary> フォーマットカテゴリを切り替えた時に呼ばれるコールバック </summary>
        private System.Action<FormatCategory> _onChangeFormat;

        /// <summary>
        /// Starts as Rotation, but both setups overwrite it through UpdateFormat with the caller's
        /// default. OnClickChangeFormatBtn compares against it to ignore clicks on the category
        /// already selected.
        /// </summary>
        private FormatCategory _currentFormatCategory = FormatCategory.Rotation;

        /// <summary> フォーマット切替コンポーネント生成 </summary>
        /// <param name="dialog">dialog</param>
        /// <param name="defaultFormatCategory">最初のカテゴリ</param>
        /// <param name="onChangeFormat">フォーマットを切り替えた時に呼ばれるコールバック</param>
        public static void Create(DialogBase dialog, FormatChangeUI.FormatCategory defaultFormatCategory, bool useOtherCategory, System.Action<FormatCategory> onChangeFormat)
        {
            // Each call loads and instantiates a new prefab copy, so each switcher gets its own
            // handlers and state.
            GameObject obj = Instantiate(Resources.Load("UI/layoutParts/Guild/FormatChangeUI")) as GameObject;
            FormatChangeUI formatChangeUI = obj.GetComponent<FormatChangeUI>();
            formatChangeUI.gameObject.SetActive(true);
            UIManager.GetInstance().AttachAtlas(obj, true);
            // Only one setup may run per instance, since both add click handlers with onClick.Add
            // and a second run would register every handler twice.
            if (useOtherCategory)
            {
                formatChangeUI.InitializeFormatAndOther(defaultFormatCategory, onChangeFormat);
            }
            else
            {
                formatChangeUI.Init(defaultFormatCategory, onChangeFormat);
            }

            dialog.AttachObjToTitleLabel(formatChangeUI.gameObject, label =>
            {
                // BUTTON_POSITION is a Vector2 built from a Vector3, so its z is dropped, and
                // assigning it to localPosition gives z = 0. Position and scale are local to the
                // parent, so they are set in the callback handed to AttachObjToTitleLabel.
                formatChangeUI.transform.localPosition = BUTTON_POSITION;
                formatChangeUI.transform.localScale = Vector3.one;
            });
        }

        /// <summary> 初期処理 </summary>
        /// <param name="defaultFormatCategory">最初のカテゴリ</param>
        /// <param name="onChangeFormat">フォーマットを切り替えた時に呼ばれるコールバック</param>
        private void Init(FormatCategory defaultFormatCategory, System.Action<FormatCategory> onChangeFormat)
        {
            // センターボタンをUnlimited仕様に変更
            if (Prerelease.Status != Prerelease.STATUS.NONE)
            {
                // With Prerelease active the PreRotation button is also shown, so Unlimited takes
                // the center sprites; otherwise it takes the plain Unlimited sprites.
                _btnUnlimited.normalSprite = UNLIMITED_CENTER_SPRITE_OFF;
                _btnUnlimited.pressedSprite = UNLIMITED_CENTER_SPRITE_ON;
            }
            else
            {
                _btnUnlimited.normalSprite = UNLIMITED_SPRITE_OFF;
                _btnUnlimited.pressedSprite = UNLIMITED_SPRITE_ON;
            }

            // Stored before the handlers are wired, because every handler ends in
            // OnClickChangeFormatBtn, which invokes it.
            this._onChangeFormat = onChangeFormat;

            // ロテーションカテゴリボタンを押した際の処理
            _btnRotation.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.Rotation)));
            // Unlimitedカテゴリボタンを押した際の処理
            _btnUnlimited.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.Unlimited)));
            // プレローテーションカテゴリボタンを押した際の処理
            _btnPreRotation.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.PreRotation)));

            // プレローテーションのカテゴリを、在庫ありの時のみ表示する
            _btnPreRotation.gameObject.SetActive(Prerelease.Status != Prerelease.STATUS.NONE);

            // 初期状態に各ボタンを更新する
            UpdateFormat(defaultFormatCategory);
        }

        /// <summary>
        /// Setup for useOtherCategory. Unlimited always gets the center sprites whatever
        /// Prerelease.Status is, and the third button reports Other instead of PreRotation. Its
        /// active state is left as the prefab has it.
        /// </summary>
        private void InitializeFormatAndOther(FormatCategory defaultFormatCategory, System.Action<FormatCategory> onChangeFormat)
        {
            // センターボタンをUnlimited仕様に変更
            _btnUnlimited.normalSprite = UNLIMITED_CENTER_SPRITE_OFF;
            _btnUnlimited.pressedSprite = UNLIMITED_CENTER_SPRITE_ON;
            _btnPreRotation.normalSprite = OTHER_SPRITE_OFF;
            _btnPreRotation.pressedSprite = OTHER_SPRITE_ON;

            this._onChangeFormat = onChangeFormat;

            // ロテーションカテゴリボタンを押した際の処理
            _btnRotation.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.Rotation)));
            // Unlimitedカテゴリボタンを押した際の処理
            _btnUnlimited.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.Unlimited)));
            // プレローテーションカテゴリボタンを押した際の処理
            _btnPreRotation.onClick.Add(new EventDelegate(() => OnClickChangeFormatBtn(FormatCategory.Other)));

            // 初期状態に各ボタンを更新する
            UpdateFormat(defaultFormatCategory);
        }

        /// <summary> FormatからFormatCategoryを取得 </summary>
        public static FormatCategory GetFormatCategoryByFormat(Format format, bool useOtherCategory)
        {
            // In the Other layout the third button stands for Other, so PreRotation must map
            // there. Example: (PreRotation, true) gives Other, while (PreRotation, false) falls
            // through to the table and gives PreRotation.
            if (useOtherCategory && format == Format.PreRotation)
            {
                return FormatCategory.Other;
            }

            // Returned when no table value matches the given format.
            var formatCategory = FormatCategory.Invalid;

            // Reverse lookup by linear scan. The table's values are distinct, so the first match
            // is the only one.
            foreach (var temp in FORMAT_CATEGORY_TO_FORMAT)
            {
                if (temp.Value == format)
                {
                    formatCategory = temp.Key;
                    break;
                }
            }

            return formatCategory;
        }

        /// <summary> FormatCategoryからFormatを取得 </summary>
        public static Format GetFormatByFormatCategory(FormatCategory formatCategory)
        {
            // The dictionary indexer throws KeyNotFoundException for Invalid, the only category
            // without an entry.
            return FORMAT_CATEGORY_TO_FORMAT[formatCategory];
        }

        /// <summary> フォーマットのカテゴリを更新 </summary>
        /// <param name="inFormatCategory">切り替えるフォーマット</param>
        private void UpdateFormat(FormatCategory inFormatCategory)
        {
            // Stored before the sprites change, so any later click is compared against the new
            // category.
            _currentFormatCategory = inFormatCategory;

            // ボタンの見た目を変更
            UpdateFormatBtnSprite(inFormatCategory);
        }

        /// <summary> フォーマットカテゴリを変える時に押したボタンが呼ぶ処理 </summary>
        /// <param name="formatCategory">新しく変えようとするフォーマットのカテゴリ</param>
        private void OnClickChangeFormatBtn(FormatCategory formatCategory)
        {
            // 変えようとするフォーマットが現在のフォーマットと同じだったら何もしない
            if (_currentFormatCategory == formatCategory) return;

            // 「決定」相当のSEを流す
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

            // フォーマットを更新
            UpdateFormat(formatCategory);

            // フォーマットが変わったのを通知
            _onChangeFormat(formatCategory);

            // フォーマットボタン無操作猶予時間の開始
            StartCoroutine(WaitForCanClickFormatBtns());
        }

        /// <summary> 無操作猶予時間 </summary>
        private IEnumerator WaitForCanClickFormatBtns()
        {
            // Disabling all three buttons for 0.4 seconds after a change stops rapid repeated
            // switching while the caller reacts to the callback.
            SetEnableAllBtns(false);

            // WaitForSeconds uses scaled time, so the lock lasts longer when Time.timeScale is
            // below 1.
            yield return new WaitForSeconds(0.4f);

            SetEnableAllBtns(true);
        }

        /// <summary> ボタンの有効状態を一括制御 </summary>
        /// <param name="isEnable">ボタンの有効状態</param>
        private void SetEnableAllBtns(bool isEnable)
        {
            _btnRotation.isEnabled = isEnable;
            _btnUnlimited.isEnabled = isEnable;
            _btnPreRotation.isEnabled = isEnable;
        }

        /// <summary> スプライト名置換処理 </summary>
        /// <param name="str">スプライト名</param>
        /// <param name="isEnable">ボタンの有効状態</param>
        /// <returns>true: 有効(off -> on), false: 無効(on -> off)</returns>
        private string RenameSpriteString(string str, bool isEnable)
        {
            // Every occurrence is replaced. Example: ("btn_unlimited_center_off", true) gives
            // "btn_unlimited_center_on". Calling it again with true changes nothing, because
            // "_off" no longer occurs, so repeated updates are harmless.
            string beforeString = isEnable ? "_off" : "_on";
            string afterString = isEnable ? "_on" : "_off";

            return str.Replace(beforeString, afterString);
        }

        /// <summary> ボタン状態切替処理 </summary>
        private void UpdateFormatBtnSprite(FormatCategory inFormatCategory)
        {


            // Only normalSprite is swapped; pressedSprite keeps what setup assigned. The selected
            // button gets "_on" and the other two get "_off". Invalid matches no case, so all
            // sprites stay as they were.
            switch (inFormatCategory)
            {
                case FormatCategory.Rotation:
                    _btnRotation.normalSprite = RenameSpriteString(_btnRotation.normalSprite, true);
                    _btnUnlimited.normalSprite = RenameSpriteString(_btnUnlimited.normalSprite, false);
                    _btnPreRotation.normalSprite = RenameSpriteString(_btnPreRotation.normalSprite, false);
                    break;

                case FormatCategory.Unlimited:
                    _btnRotation.normalSprite = RenameSpriteString(_btnRotation.normalSprite, false);
                    _btnUnlimited.normalSprite = RenameSpriteString(_btnUnlimited.normalSprite, true);
                    _btnPreRotation.normalSprite = RenameSpriteString(_btnPreRotation.normalSprite, false);
                    break;

                case FormatCategory.PreRotation:
                // PreRotation and Other share this case because both are shown on the third
                // button.
                case FormatCategory.Other:
                    _btnRotation.normalSprite = RenameSpriteString(_btnRotation.normalSprite, false);
                    _btnUnlimited.normalSprite = RenameSpriteString(_btnUnlimited.normalSprite, false);
                    _btnPreRotation.normalSprite = RenameSpriteString(_btnPreRotation.normalSprite, true);
                    break;
            }
        }
    }
}
