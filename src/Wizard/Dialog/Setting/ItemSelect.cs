/*
 * A drop-down settings row: a button toggles a list of choices, and clicking a choice shows it in
 * the `_state` area, stores it as the current value and fires the registered change callbacks. The
 * list is filled either from "width×height" resolution strings, which fill two labels per row, or
 * from plain strings, optionally translated, which fill one centred label. Each row is cloned from
 * `_resolutionItem` under `_table`, and a hidden full-area collider closes the list on any press
 * outside it. `SetScrollView` should be called before the list is filled so that new rows forward
 * drags to the parent scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Wizard.Dialog.Setting
{
    /// <summary>
    /// ゲーム設定の選択肢項目
    /// </summary>
    public class ItemSelect : Item
    {
        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private GameObject _state;

        [SerializeField]
        private GameObject _separatorLineObj;

        [SerializeField]
        private UIButton _button;

        [SerializeField]
        private GameObject _list;

        [SerializeField]
        private UITable _table;

        [SerializeField]
        private BoxCollider _listCollider;
        /// <summary>
        /// Multicast callback built up by `AddChangeCallback`; it runs after a list row click has
        /// already closed the list and updated the shown value.
        /// </summary>
        private EventDelegate.Callback _onClick;

        [SerializeField]
        private GameObject _resolutionItem;

        [SerializeField]
        private UIPanel _panel;

        /// <summary>
        /// Holds whatever string was last passed to `SetValue` or `SetResolutionValue`; for id
        /// lists this is the translated text, not the id.
        /// </summary>
        private string _currentValue;

        private const int BOTTOM_PADDING = -10;

        private const int NORMAL_ITEM_SIZE = 188;

        /// <summary>
        /// Sprite color of the most recently built row, written again for every row; `SetToGrey`
        /// paints it back onto all row sprites.
        /// </summary>
        private Color _originalColor;

        private const int PANEL_DEPTH_CLOSE = 30;

        private const int PANEL_DEPTH_OPEN = 50;

        /// <summary>
        /// Read only while rows are being built, so rows created before `SetScrollView` get no
        /// `UIDragScrollView`.
        /// </summary>
        private UIScrollView _parentScrollView;

        /// <summary>
        /// Display strings in list order after `textChange` has been applied; empty inputs are left
        /// out, so indices can differ from the input list.
        /// </summary>
        private List<string> _possibleValues;

        public List<string> PossibleValues
        {
            get
            {
                return this._possibleValues;
            }
        }

        /// <summary>
        /// Rows created by `SetPossibleValues`, kept so the next call can destroy them; resolution
        /// rows are not recorded here.
        /// </summary>
        private List<GameObject> _items;

        /// <summary>
        /// The button flips list visibility, and any press on `_listCollider` (enabled only while
        /// open) closes the list.
        /// </summary>
        private void Awake()
        {
            this._button.onClick.Add(new EventDelegate(delegate ()
            {
                this.SetListVisible(!this._list.activeSelf);
            }));
            UIEventListener.Get(this._listCollider.gameObject).onPress = delegate (GameObject g, bool b)
            {
                this.SetListVisible(false);
            };
        }

        /// <summary>
        /// Appends one row per resolution string and does not clear rows that already exist; each
        /// string must contain '×', because index 1 of the split is read.
        /// </summary>
        public void SetPossibleResolutionValues(List<string> possibleValues, bool resizeListSprite)
        {
            for (int i = 0; i < possibleValues.Count; i++)
            {
                GameObject gameObject = NGUITools.AddChild(this._table.gameObject, this._resolutionItem);
                string value = possibleValues[i];
                // For example, "1920×1080" splits into "1920" for the width label and "1080" for
                // the height label.
                string[] array = value.Split(new char[]
                {
                '×'
                });
                gameObject.transform.Find("width").gameObject.GetComponent<UILabel>().text = array[0];
                gameObject.transform.Find("height").gameObject.GetComponent<UILabel>().text = array[1];
                gameObject.SetActive(true);
                if (this._parentScrollView)
                {
                    NGUITools.AddMissingComponent<UIDragScrollView>(gameObject).scrollView = this._parentScrollView;
                }
                // Only the last row anchors the list background's bottom edge, 10 units below that
                // row, so the background stretches to cover every row.
                if (resizeListSprite && i == possibleValues.Count - 1)
                {
                    UISprite component = this._list.GetComponent<UISprite>();
                    component.bottomAnchor.target = gameObject.transform;
                    component.bottomAnchor.relative = 0f;
                    component.bottomAnchor.absolute = -10;
                }
                this._originalColor = gameObject.GetComponentInChildren<UISprite>().color;
                UIEventListener.Get(gameObject).onHover = delegate (GameObject g, bool b)
                {
                    // The row's highlight sprite is visible only while the pointer hovers over the
                    // row.
                    gameObject.GetComponentInChildren<UISprite>().enabled = b;
                };
                // Order on click: hide the highlight, close the list, show the chosen value, then
                // notify listeners, so callbacks see the new value through `GetValue`.
                UIEventListener.Get(gameObject).onClick = delegate (GameObject g)
                {
                    gameObject.GetComponentInChildren<UISprite>().enabled = false;
                    this.SetListVisible(false);
                    this.SetResolutionValue(value);
                    if (this._onClick != null)
                    {
                        this._onClick();
                    }
                };
            }
        }

        public void SetPossibleIdValues(List<string> possibleValues, bool resizeListSprite)
        {
            // Treats each entry as a key and shows the `Data.SystemText` text for it.
            this.SetPossibleValues(possibleValues, resizeListSprite, (string s) => Data.SystemText.Get(s));
        }

        public void SetPossibleValues(List<string> possibleValues, bool resizeListSprite, Func<string, string> textChange = null)
        {
            // Reuses the lists and destroys the previous rows, so calling again replaces the
            // choices instead of appending.
            if (this._possibleValues != null)
            {
                this._possibleValues.Clear();
            }
            else
            {
                this._possibleValues = new List<string>();
            }
            if (this._items != null)
            {
                foreach (GameObject obj in this._items)
                {
                    Destroy(obj);
                }
                this._items.Clear();
            }
            else
            {
                this._items = new List<GameObject>();
            }
            for (int i = 0; i < possibleValues.Count; i++)
            {
                // Null or empty entries produce no row and no entry in `_possibleValues`.
                if (!string.IsNullOrEmpty(possibleValues[i]))
                {
                    GameObject item = NGUITools.AddChild(this._table.gameObject, this._resolutionItem);
                    this._items.Add(item);
                    string currentValue = possibleValues[i];
                    if (textChange != null)
                    {
                        currentValue = textChange(currentValue);
                    }
                    this._possibleValues.Add(currentValue);
                    // Plain rows hide the width/height labels and use a single fixed-width centre
                    // label instead.
                    item.transform.Find("width").gameObject.SetActive(false);
                    item.transform.Find("height").gameObject.SetActive(false);
                    UILabel uilabel = item.transform.Find("center").gameObject.GetComponent<UILabel>();
                    uilabel.width = 188;
                    uilabel.text = currentValue;
                    item.SetActive(true);
                    if (this._parentScrollView)
                    {
                        NGUITools.AddMissingComponent<UIDragScrollView>(item).scrollView = this._parentScrollView;
                    }
                    this._originalColor = item.GetComponentInChildren<UISprite>().color;
                    UIEventListener.Get(item).onHover = delegate (GameObject g, bool b)
                    {
                        item.GetComponentInChildren<UISprite>().enabled = b;
                    };
                    UIEventListener.Get(item).onClick = delegate (GameObject g)
                    {
                        item.GetComponentInChildren<UISprite>().enabled = false;
                        this.SetListVisible(false);
                        // Passes the translated text, so `GetValue` and `_possibleValues` hold the
                        // same display strings.
                        this.SetValue(currentValue);
                        if (this._onClick != null)
                        {
                            this._onClick();
                        }
                    };
                }
            }
            // Stretches the background to the last row that was actually built; with no rows it
            // keeps its previous anchor.
            if (resizeListSprite && this._items.Count > 0)
            {
                GameObject gameObject = this._items[this._items.Count - 1];
                UISprite component = this._list.GetComponent<UISprite>();
                component.bottomAnchor.target = gameObject.transform;
                component.bottomAnchor.relative = 0f;
                component.bottomAnchor.absolute = -10;
            }
            // Makes the table lay out the new rows and refreshes the background anchors to match.
            this._table.repositionNow = true;
            this._list.GetComponent<UISprite>().ResetAndUpdateAnchors();
        }

        /// <summary>
        /// 選択肢の表示/非表示を設定
        /// </summary>
        /// <param name="b">value</param>
        private void SetListVisible(bool b)
        {
            // Also enables the outside-press collider and raises the panel depth from 30 to 50
            // while open, so the list draws above neighbouring rows.
            this._list.SetActive(b);
            this._listCollider.enabled = b;
            this._panel.depth = (b ? 50 : 30);
            UISprite component = this._list.GetComponent<UISprite>();
            component.ResetAndUpdateAnchors();
            component.gameObject.SetActive(b);
        }

        /// <summary>
        /// Shows a "width×height" value split into the two state labels, in the same way resolution
        /// rows are built.
        /// </summary>
        public void SetResolutionValue(string value)
        {
            this._currentValue = value;
            string[] array = value.Split(new char[]
            {
            '×'
            });
            this._state.transform.Find("width").gameObject.GetComponent<UILabel>().text = array[0];
            this._state.transform.Find("height").gameObject.GetComponent<UILabel>().text = array[1];
        }

        /// <summary>
        /// Hides the width/height state labels and shows the whole value in the fixed-width centre
        /// label.
        /// </summary>
        public void SetValue(string value)
        {
            this._currentValue = value;
            this._state.transform.Find("width").gameObject.SetActive(false);
            this._state.transform.Find("height").gameObject.SetActive(false);
            UILabel uilabel = this._state.transform.Find("center").gameObject.GetComponent<UILabel>();
            uilabel.width = 188;
            uilabel.text = value;
        }

        public string GetValue()
        {
            return this._currentValue;
        }

        public void SetTitleLabel(string title)
        {
            this._title.text = title;
        }

        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
            // Appends to the existing callbacks; the same callback added twice runs twice.
            this._onClick = (EventDelegate.Callback)Delegate.Combine(this._onClick, callback);
        }

        public override void SetActive_SeparatorLine(bool isActive)
        {
            this._separatorLineObj.SetActive(isActive);
        }

        public void SetTitleTextLocalPos(Vector3 localPos)
        {
            this._title.transform.localPosition = localPos;
        }

        /// <summary>
        /// Greys or restores the whole row, always keeps the separator un-greyed, and then resets
        /// every list-row sprite, including inactive ones, to `_originalColor`, so the list rows
        /// are not left greyed.
        /// </summary>
        public void SetToGrey(bool b)
        {
            UIManager.SetObjectToGrey(base.gameObject, b, true);
            UIManager.SetObjectToGrey(this._separatorLineObj, false, true);
            UISprite[] componentsInChildren = this._table.GetComponentsInChildren<UISprite>(true);
            for (int i = 0; i < componentsInChildren.Length; i++)
            {
                componentsInChildren[i].color = this._originalColor;
            }
        }

        public void SetScrollView(UIScrollView view)
        {
            // Lets drags on the outside collider and on the toggle button scroll the parent view,
            // and stores the view for rows built later.
            NGUITools.AddMissingComponent<UIDragScrollView>(this._listCollider.gameObject).scrollView = view;
            this._parentScrollView = view;
            NGUITools.AddMissingComponent<UIDragScrollView>(this._button.gameObject).scrollView = view;
        }
    }
}
