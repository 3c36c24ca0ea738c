/*
 * Drives a vertical menu of up to five category buttons. Init binds each button to one entry of
 * the given category list, sets its label from system text, hides unused slots and positions the
 * under frame. A click, or SetMenuCursorPosition, moves one shared cursor object onto that button
 * and greys the other labels. The badge counts only after SetNotificationPosition attaches it to a
 * valid button; SetNotificationNum then sets or hides it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Cute;

namespace Wizard
{
    public class GuildCategoryMenu : MonoBehaviour
    {
        /// <summary>
        /// Init indexes both arrays from 0 to CATEGORY_MENU_NUM - 1, so the inspector must supply
        /// at least five buttons and five labels.
        /// </summary>
        [SerializeField]
        private UIButton[] _buttonArray = new UIButton[CATEGORY_MENU_NUM];

        [SerializeField]
        private UILabel[] _labelArray = new UILabel[CATEGORY_MENU_NUM];

        [SerializeField]
        private GameObject _menuCursor;

        [SerializeField]
        private UISprite _spriteUnderFrame;

        /// <summary>
        /// A category missing from this map makes GetCategoryMenuText throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<GuildManager.eCATEGORY, string> CategoryMenuTextId = new Dictionary<GuildManager.eCATEGORY, string>
        {
            {GuildManager.eCATEGORY.CHAT,                   "Guild_Menu_0005"},
            {GuildManager.eCATEGORY.GUILD_INFO,             "Guild_Menu_0006"},
            {GuildManager.eCATEGORY.GUILD_MEMBER,           "Guild_Menu_0007"},
            {GuildManager.eCATEGORY.GUILD_SEARCH,           "Guild_Menu_0001"},
            {GuildManager.eCATEGORY.GUILD_ID_SEARCH,        "Guild_Menu_0004"},
            {GuildManager.eCATEGORY.APPLY_RECEIVED,         "Guild_Menu_0008"},
            {GuildManager.eCATEGORY.APPLY_OUT,              "Guild_Menu_0003"},
            {GuildManager.eCATEGORY.INVITE,                 "Guild_Menu_0009"},
            {GuildManager.eCATEGORY.INVITE_RECEIVED,        "Guild_Menu_0002"},
        };

        private readonly Vector3 LABEL_NOTIFICATION_POSITION = new Vector3(69.7f, 30.2f, 0);

        [SerializeField]
        private UILabel _labelNotification;

        /// <summary>
        /// Becomes true only through SetNotificationPosition with an in-range index; while false,
        /// SetNotificationNum ignores every call.
        /// </summary>
        private bool _isValidNotification = false;

        private List<GuildManager.eCATEGORY> _categoryList;

        private const int CATEGORY_MENU_NUM = 5;
        private const float MENU_BUTTON_HEIGHT = 89f;
        private const float UNDER_FRAME_REFERENCE_POS_Y = 449.7f;
        private const int NOTIFICATION_MAX_COUNT = 99;

        /// <summary>
        /// Listeners are cleared before adding, so calling Init again replaces the old bindings.
        /// Entries past the fifth get no button. Init also resets the badge, so
        /// SetNotificationPosition must be called again afterwards.
        /// </summary>
        public void Init(List<GuildManager.eCATEGORY> categoryList, Action<GuildManager.eCATEGORY> onSelectedCallBack)
        {
            _categoryList = categoryList;
            InitNotification();

            for (int buttonIndex = 0; buttonIndex < CATEGORY_MENU_NUM; buttonIndex++)
            {
                _buttonArray[buttonIndex].onClick.Clear();
                _labelArray[buttonIndex].text = string.Empty;

                if (buttonIndex >= categoryList.Count)
                {
                    _buttonArray[buttonIndex].gameObject.SetActive(false);
                    continue;
                }

                // All iterations share one C# for-loop variable, so capturing buttonIndex directly
                // would make every click see its final value.
                int index = buttonIndex;
                _buttonArray[buttonIndex].gameObject.SetActive(true);
                _buttonArray[buttonIndex].onClick.Add(new EventDelegate(() =>
                {
                    OnClickCommon(index);
                    onSelectedCallBack.Invoke(categoryList[index]);
                }));
                _labelArray[buttonIndex].text = GetCategoryMenuText(categoryList[buttonIndex]);
            }
            // Raises the frame one button height per category, e.g. three categories give 449.7 -
            // 3 * 89 = 182.7, five give 4.7 and none leave it at 449.7.
            _spriteUnderFrame.transform.localPosition = new Vector3(0, UNDER_FRAME_REFERENCE_POS_Y - categoryList.Count * MENU_BUTTON_HEIGHT);
        }

        /// <summary>
        /// Requires Init first. A category not in the list leaves cursor and colors unchanged, and
        /// unlike a click no sound plays.
        /// </summary>
        public void SetMenuCursorPosition(GuildManager.eCATEGORY category)
        {
            int index = _categoryList.IndexOf(category);
            if (index < 0)
            {
                return;
            }
            SetButtonCursor(index);
            SetButtonColor(index);
        }

        private void OnClickCommon(int selectIndex)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            SetButtonCursor(selectIndex);
            SetButtonColor(selectIndex);
        }

        private void SetButtonCursor(int selectIndex)
        {
            // Reparenting makes the cursor follow the chosen button, and the zero local position
            // puts it on the button's origin.
            _menuCursor.transform.parent = _buttonArray[selectIndex].transform;
            _menuCursor.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Walks every slot, hidden ones included. GetComponentsInChildren also returns the badge
        /// while it is active under a button, so its color is reset to normal at the end.
        /// </summary>
        private void SetButtonColor(int selectIndex)
        {
            for (int buttonIndex = 0; buttonIndex < _buttonArray.Length; buttonIndex++)
            {
                UILabel[] uiLabels = _buttonArray[buttonIndex].gameObject.GetComponentsInChildren<UILabel>();
                if (buttonIndex == selectIndex)
                {
                    foreach (UILabel uiLabel in uiLabels)
                    {
                        uiLabel.color = LabelDefine.TEXT_COLOR_NORMAL;
                    }
                }
                else
                {
                    foreach (UILabel uiLabel in uiLabels)
                    {
                        uiLabel.color = LabelDefine.TEXT_COLOR_B0B0B0;
                    }
                }
            }
            _labelNotification.color = LabelDefine.TEXT_COLOR_NORMAL;
        }

        private void InitNotification()
        {
            _labelNotification.gameObject.SetActive(false);
            _isValidNotification = false;
        }

        /// <summary>
        /// An index outside 0 to 4 hides the badge and disables counts instead of reparenting it.
        /// </summary>
        public void SetNotificationPosition(int index)
        {
            if (index < 0 || index >= CATEGORY_MENU_NUM)
            {
                InitNotification();
                return;
            }

            _labelNotification.transform.parent = _buttonArray[index].transform;
            _labelNotification.transform.localPosition = LABEL_NOTIFICATION_POSITION;
            _isValidNotification = true;
        }

        /// <summary>
        /// Counts above 99 read "99+", e.g. 150 gives "99+" and 42 gives "42"; zero or below hides
        /// the badge and leaves its text as it was.
        /// </summary>
        public void SetNotificationNum(int num)
        {
            if(!_isValidNotification)
            {
                return;
            }

            if(num <= 0)
            {
                _labelNotification.gameObject.SetActive(false);
                return;
            }

            _labelNotification.gameObject.SetActive(true);
            if (num > NOTIFICATION_MAX_COUNT)
            {
                _labelNotification.text = NOTIFICATION_MAX_COUNT.ToString() + "+";
                return;
            }

            _labelNotification.text = num.ToString();
        }

        private string GetCategoryMenuText(GuildManager.eCATEGORY type)
        {
            return Data.SystemText.Get(CategoryMenuTextId[type]);
        }
    }
}
