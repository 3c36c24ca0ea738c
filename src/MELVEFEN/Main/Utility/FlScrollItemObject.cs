/*
 * Runs one visible entry of a scroll list. Create instantiates the prefab, looks for an FlRoot
 * inside it and attaches it under the list's item root. SetItemInfoIndex then stores two indices:
 * the slot used for positioning and the data index used to look up the entry's info. Initialize
 * hides the entry when the data index is outside ItemInfoList, and otherwise shows it, places it
 * and refreshes its values. UpdateValue and SetEnable are empty virtual hooks for subclasses.
 * Create must come before any SetItemInfoIndex or Initialize call, because those calls read
 * _parent.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using MELVEFEN.Main.Option;
using MELVEFEN.Main.Loader;
using Spine.Unity;
using MELVEFEN.Main.Utility;
// スクロールリストのアイテムのベース


namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// 各アイテムのベースクラス
    ///　scrollListでは　制作時にサイズの関係上（画像が画質悪くなるので）FL_Rootやlistのプレハブを批評ようの親オブジェクトに移し替えコントローラーのみSceneに配置しています			
    ///　必ず、スクリプトを使うアイテムの場合
    ///　BaseObjectUIに追加処理を作りfFormationを通してルートか初期でアタッチしたものを作り実装してください
    ///
    /// </summary>
    public class FlScrollItemObject
    {

        /// <summary>
        /// Prefab passed to Create; each item makes its own instance from it.
        /// </summary>
        private GameObject _prefabObject;
        private GameObject _rootObject;
        private FlRoot _root;
        /// <summary>
        /// Chooses how the item is hidden or shown: SetActive on the instance when there is no
        /// FlRoot, and SetVisible on the FlRoot otherwise.
        /// </summary>
        private bool _existRoot;

        private FlObjectScrollListComponent _parent;
        private FlScrollItemInfo _itemInfo;
        /// <summary>
        /// Slot index passed to GetItemPosition; it decides where the item sits.
        /// </summary>
        private int _itemInfoIndex;
        /// <summary>
        /// Data index into the parent's ItemInfoList; it decides which info the item shows and
        /// whether it is visible.
        /// </summary>
        private int _fixItemInfoIndex;


        /********************************************************************
        // 作る
        ********************************************************************/
        /// <summary>
        /// listの親プレハブに作ったitemオブジェクトの親オブジェクトを格納する
        /// インスタンス化しレストで作ったitemObjectListに追加
        /// </summary>
        public virtual void Create(GameObject prefabObject, FlObjectScrollListComponent parant)
        {
            _prefabObject = prefabObject;
            _parent = parant;

            // Every Create makes a new instance, so calling it twice on one item leaves the first
            // instance in the scene.
            _rootObject = UnityEngine.Object.Instantiate(_prefabObject);
            // Searches the instance and its children, so an FlRoot on a nested object also counts.
            _root = _rootObject.GetComponentInChildren<FlRoot>();
            _existRoot = false;
            if (_root != null)
            {
                _existRoot = true;
            }
            // Parents the instance under the list's item root object.
            FlUtility.AttachObject(_rootObject, _parent.ScrollList.ItemRootObject);
        }

        public virtual void Initialize()
        {
            // Example: with 10 infos, data index 10 or −1 hides the item, clears its info and
            // skips positioning and UpdateValue.
            if ((_fixItemInfoIndex >= _parent.ItemInfoList.Count) || (_fixItemInfoIndex < 0))
            {
                _itemInfo = null;
                // Without an FlRoot the GameObject is deactivated; with one, the root is made
                // invisible and the object stays active.
                if (!_existRoot)
                {
                    _rootObject.SetActive(false);
                }
                else
                {
                    _root.SetVisible(false);
                }
                return;
            }
            else
            {
                if (!_existRoot)
                {
                    _rootObject.SetActive(true);
                }
                else
                {
                    _root.SetVisible(true);
                }
            }

            // The cast gives null if the list holds something other than FlScrollItemInfo, and
            // UpdateValue then returns at once.
            _itemInfo = _parent.ItemInfoList[_fixItemInfoIndex] as FlScrollItemInfo;

            // Positions the item before UpdateValue, so a subclass sees it in place.
            FixPosition();
            UpdateValue();
        }

        /// <summary>
        /// アイテムの位置を決める
        /// </summary>
        public virtual void FixPosition()
        {
            // Positions come from the slot index, not the data index, so one slot can show
            // different data while staying in place.
            Vector3 rootPos = _parent.ScrollList.GetItemPosition(_itemInfoIndex);
            // The z of the list position is passed as depth, with a zero 2D offset.
            FlUtility.MoveToPosition2D(_rootObject, rootPos, new Vector2(0f, 0f), rootPos.z);
        }

        public virtual void UpdateValue()
        {
            // A hidden entry has no info, so subclass value updates must stop here.
            if (_itemInfo == null)
            {
                return;
            }
        }

        public virtual void SetItemInfoIndex(int itemInfoIndex, int fixItemInfoIndex)
        {
            // Both indices are stored before Initialize, which reads them at once.
            _itemInfoIndex = itemInfoIndex;
            _fixItemInfoIndex = fixItemInfoIndex;
            // Each index change re-runs the full visibility, position and value refresh.
            Initialize();
        }

        /// <summary>
        /// Empty hook; an override decides what enabling means for an item.
        /// </summary>
        public virtual void SetEnable(bool enable)
        {

        }


    }


}
