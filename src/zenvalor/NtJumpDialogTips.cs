/*
 * Content panel of a jump-tips dialog. It lists ZenvalorJumpTipsData entries as NtJumpItem rows in
 * a scrolling grid, under a headline built from the first entry and an icon that is either a
 * sprite or a currency texture. The caller sets the depth and parent dialog with SetDetph, then
 * CurrentList, DetailItemID and DetailTypeID, and only then calls UpdateData. Row objects are
 * pooled in m_List and reused from one update to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard;

namespace Zenvalor
{
    public class NtJumpDialogTips : MonoBehaviour
    {

        [SerializeField] private GameObject Item;
        [SerializeField] private UIScrollBarWrapContent ScrollBar;
        [SerializeField] private UIScrollView ScrollView;
        [SerializeField] private UILabel _emptyLabel;
        [SerializeField] private UILabel _txtDesc;
        [SerializeField] private UITexture _texture;
        [SerializeField] private UISprite _icon;
        [SerializeField] private GameObject _Recharge;
        [SerializeField] private GameObject _Normal;
        [SerializeField] private UITexture _textureIcon;
        [SerializeField] private UIGrid m_Grid;
        /// <summary>
        /// -1 in both IDs means no specific item. Any other value in either ID switches the
        /// headline icon to a currency texture that loads asynchronously.
        /// </summary>
        public int DetailTypeID = -1;
        public int DetailItemID = -1;
        private Action onCloseJump;
        public ResourceHandler Handler { get; set; }
        private List<GameObject> m_List = new List<GameObject>();
        public void Awake()
        {
            // The background texture loads asynchronously as soon as the component wakes.
            SetTexture("queshaoziyuan_gril");
        }
        public void SetTexture(string fileName)
        {
            var mgr = Toolbox.ResourcesManager;
            StartCoroutine(mgr.LoadAssetAsync(mgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.NtJumpTips), () =>
            {
                Texture t = mgr.LoadObject<Texture>(mgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.NtJumpTips, true));
                _texture.mainTexture = t;
                return;
            }));
        }
        public void Start()
        {
            // show is fixed to false, so Start always hides the recharge group and shows the
            // normal group.
            var show = false;
            _Recharge.SetActive(show);
            _Normal.SetActive(!show);
        }

        private DialogBase parent;
        /// <summary>
        /// The scroll view's panel is placed one depth above the content panel so the list draws
        /// over it; for example, depth 100 gives the list 101. The dialog and the close action are
        /// kept for the rows' jump buttons.
        /// </summary>
        public void SetDetph(int depth, DialogBase dia, Action jump = null)
        {
            var panel = transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = depth;
            }

            if (ScrollView != null && ScrollView.panel != null)
            {
                ScrollView.panel.depth = depth + 1;
            }
            parent = dia;
            onCloseJump = jump;
        }

        private List<ZenvalorJumpTipsData> _currentList;

        public List<ZenvalorJumpTipsData> CurrentList
        {
            get
            {
                return _currentList;
            }

            // value must not be null, because the setter reads Count at once to toggle the empty
            // label.
            set
            {
                _currentList = value;
                _emptyLabel.gameObject.SetActive(_currentList.Count == 0);
            }
        }

        /// <summary>
        /// Hides all pooled rows first. When the list is not empty, the description comes from the
        /// NtJump_001 format string, with the user name in NGUI color tags as {0} and the first
        /// entry's name as {1}. One row is then shown for each entry.
        /// </summary>
        public void UpdateData()
        {
            SystemText _systemText = Data.SystemText;
            HideAll();
            if (CurrentList.Count > 0)
            {
                string str = _systemText.Get("NtJump_001");
                str = string.Format(str, "[FF9912]" + PlayerStaticData.UserName + "[-]", CurrentList[0].name);
                _txtDesc.text = str;
                _icon.spriteName = CurrentList[0].icon;
                UpdateTradeIcon();
                for (int i = 0; i < CurrentList.Count; i++)
                {
                    GameObject item = CreateSomeItems(i);
                    InitScrollItem(item, i);
                }
                m_Grid.Reposition();
                ScrollView.ResetPosition();
            }
        }

        void UpdateTradeIcon()
        {
            if (DetailItemID != -1 || DetailTypeID != -1)
            {
                MonoUtils.SetActive(_icon, false);
                MonoUtils.SetActive(_textureIcon, true);
                var info = ShopCommonUtility.GetItemDataByType(DetailTypeID, DetailItemID);
                // If no item data is found, the texture icon stays active and keeps whatever
                // texture it already had.
                if (info != null)
                {
                    var iconFileName = info.currency_path;
                    var mgr = Toolbox.ResourcesManager;
                    StartCoroutine(mgr.LoadAssetAsync(mgr.GetAssetTypePath(iconFileName, ResourcesManager.AssetLoadPathType.ExchangeCurrency), () =>
                    {
                        Texture t = mgr.LoadObject<Texture>(mgr.GetAssetTypePath(iconFileName, ResourcesManager.AssetLoadPathType.ExchangeCurrency, true));
                        _textureIcon.mainTexture = t;
                        return;
                    }));
                }
            }
            else
            {
                MonoUtils.SetActive(_icon, true);
                MonoUtils.SetActive(_textureIcon, false);
            }
        }

        private void InitScrollItem(GameObject item, int goodIndex)
        {
            // The last entry is flagged so its row can tell it ends the list.
            UpdateItem(item, CurrentList[goodIndex], goodIndex == CurrentList.Count - 1);
        }

        private void HideAll()
        {
            for (int i = 0; i < m_List.Count; i++)
            {
                m_List[i].SetActive(false);
            }
        }

        private void UpdateItem(GameObject item, ZenvalorJumpTipsData data, bool isLastItem)
        {
            var cell = item.GetComponent<NtJumpItem>();
            if (cell == null)
            {
                cell = item.AddComponent<NtJumpItem>();
            }
            // The row's drag handler is pointed at this panel's scroll view so that dragging a row
            // scrolls the list.
            cell._dragScrollView.scrollView = ScrollView;
            cell.UpdateItem(data, parent, isLastItem, onCloseJump);

        }

        /// <summary>
        /// The pool grows only when index passes its end; existing rows are reactivated. Example:
        /// with 3 pooled rows and 5 entries, rows 3 and 4 are created. A later list of 2 reuses
        /// rows 0 and 1, and HideAll keeps rows 2 to 4 hidden.
        /// </summary>
        private GameObject CreateSomeItems(int index)
        {
            if (index >= m_List.Count)
            {
                var item = NGUITools.AddChild(m_Grid.gameObject, Item);
                item.SetActive(true);
                m_List.Add(item);
            }
            m_List[index].SetActive(true);
            return m_List[index];
        }
    }
}
