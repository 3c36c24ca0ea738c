/*
 * Vertical tab list built from a template. Awake hides the template tab and two marker transforms
 * and reads the on and off Y values from the markers. AddTab clones the template into the grid,
 * appends it to _tabList and wraps its click so it plays a sound effect and selects that tab.
 * Reset lays out the grid once and force-selects the first tab; the index methods select or grey a
 * tab by its position in _tabList.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wizard.UI.Common
{
    public class TabList : MonoBehaviour
    {
        // 各インスペクター設定値
        [SerializeField] private UIGrid _grid;
        [SerializeField] private Tab _partsTab;
        [SerializeField] private Transform _transform_tabOff;
        [SerializeField] private Transform _transform_tabOn;

        // NGUI 値取得用
        private float _posY_tabOff;
        private float _posY_tabOn;

        private List<Tab> _tabList = new List<Tab>();
        /// <summary>
        /// Lets SelectTabByIndex run the click handler without the sound effect.
        /// </summary>
        private bool _isEnableSe = true;


        void Awake()
        {
            // テンプレートのため非アクティブ化
            _partsTab.gameObject.SetActive(false);
            _transform_tabOff.gameObject.SetActive(false);
            _transform_tabOn.gameObject.SetActive(false);

            // 座標取得用
            _posY_tabOff = _transform_tabOff.localPosition.y;
            _posY_tabOn = _transform_tabOn.localPosition.y;
        }

        /// <summary>
        /// 縦方向のタブパーツを１つ追加します
        /// </summary>
        /// <param name="onClick">コールバックメソッド.</param>
        public Tab AddTab(UIEventListener.VoidDelegate onClick, string spriteBaseName)
        {
            Tab tab = NGUITools.AddChild(_grid.gameObject, _partsTab.gameObject).GetComponent<Tab>();
            _tabList.Add(tab);
            tab.gameObject.SetActive(true);

            // The lambda is appended to the caller's delegate, so the caller's handler runs first,
            // then the sound and the selection.
            onClick += (g ) =>
            {
                if (_isEnableSe)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
                }
                SelectTab(tab, false);
            };

            tab.Init(onClick, spriteBaseName, _posY_tabOff, _posY_tabOn);

            return tab;
        }

        /// <summary>
        /// タブ表示座標を初期化します
        /// </summary>
        public void Reset()
        {
            // Needs at least one added tab, since _tabList[0] is read; the grid is positioned
            // once, then disabled.
            _grid.Reposition();
            _grid.enabled = false;
            SelectTab(_tabList[0], true);
        }

        /// <summary>
        /// 指定番目のタブを選択状態にします
        /// </summary>
        public void SelectTabByIndex(int index, bool isForceSet = false)
        {
            // Out-of-range indexes are ignored.
            if (index < 0 || index >= _tabList.Count)
            {
                return;
            }

            SelectTab(_tabList[index], isForceSet);

            // 遂行した処理はOnClickにてSEと共に行っているが
            // 項目生成直後にSEを鳴らしたくないので遂行前にenable設定を切り替える
            _isEnableSe = false;
            // The click handler runs with sound off. Its own SelectTab call is unforced and finds
            // each tab already in that state, so it changes nothing, but the caller's handler
            // still runs.
            UIEventListener.Get(_tabList[index].gameObject).onClick(_tabList[index].gameObject);
            _isEnableSe = true;
        }

        private void SelectTab(Tab target, bool isForceSet)
        {
            for (int i = 0; i < _tabList.Count; i++)
            {
                Tab tab = _tabList[i];
                tab.SetSelected(tab == target, isForceSet);
            }
        }

        /// <summary>
        /// 指定番目のタブのコリジョンを有効、無効に設定します。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="disable">設定値. true: 無効、 false: 有効</param>
        public void SetTabToGrayByIndex(int index, bool disable = true)
        {
            // No range check here, so index must name an added tab.
            UIManager.SetObjectToGrey(_tabList[index].gameObject, disable);
        }

        /// <summary>
        /// 指定番目のタブを選択状態にします。（Onclickイベントは無い）
        /// </summary>
        public void SelectTabByIndexNoClick(int index, bool isForceSet)
        {
            // Same selection as SelectTabByIndex, but the click handler is not run.
            if (index < 0 || index >= _tabList.Count)
            {
                return;
            }

            SelectTab(_tabList[index], isForceSet);
        }
    }
}
