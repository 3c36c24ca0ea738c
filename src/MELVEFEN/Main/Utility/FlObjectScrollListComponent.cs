/*
 * Builds one FlObjectScrollList over this object's FlBase and keeps it in step with ItemInfoList
 * on every update. Callers edit ItemInfoList, and the next update resizes the list to match. When
 * the list flags ItemUpdate, the pool of item objects grows as needed and each object is handed
 * its data index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    /// Puts an FlObjectScrollList on the FlBase of this GameObject and shows the item infos with a
    /// pool of item objects made from the item prefab, reassigned whenever the list moves.
    /// </summary>
    public class FlObjectScrollListComponent : FlComponentBase
    {
        public GameObject _itemPrefab;   // アイテムのプレハブ

        private FlObjectScrollList       _scrollList;
        private List<FlScrollItemInfo>   _itemInfoList = new List<FlScrollItemInfo>();
        private List<FlScrollItemObject> _itemObjectList = new List<FlScrollItemObject>();

        public FlObjectScrollList ScrollList
        {
            get { return _scrollList; }
        }

        public List<FlScrollItemInfo> ItemInfoList
        {
            get { return _itemInfoList; }
        }

        protected override void Create()
        {
            base.Create();
            if (!_exist)
            {
                return;
            }
            // A second Create keeps the existing list; after Release the list is null again, so a
            // new one is built.
            if (_scrollList != null)
            {
                return;
            }
            _scrollList = new FlObjectScrollList(_objectBase.Root, _objectBase.GameObject, _camera, "ScrollListItemRoot", gameObject);
            DebugValue();
        }

        protected override void UpdateComponent()
        {
            if (_scrollList == null || !_scrollList.Exist)
            {
                return;
            }
            if (_scrollList.ItemCount != _itemInfoList.Count)
            {
                _scrollList.SetItemCount(_itemInfoList.Count);
            }
            // Nothing is reassigned unless the list reports a change.
            if (!_scrollList.ItemUpdate)
            {
                return;
            }

            // The pool grows while the list still has a data index for the next object.
            while (_itemPrefab != null && _scrollList.GetItemInfoIndex(_itemObjectList.Count) != int.MinValue)
            {
                var itemObject = new FlScrollItemObject();
                itemObject.Create(_itemPrefab, this);
                _itemObjectList.Add(itemObject);
            }
            for (var i = 0; i < _itemObjectList.Count; i++)
            {
                var itemInfoIndex = _scrollList.GetItemInfoIndex(i);
                // Every pooled object, including ones beyond the current data, gets both the raw
                // index and the list's fixed index derived from it.
                _itemObjectList[i].SetItemInfoIndex(itemInfoIndex, _scrollList.GetFixItemInfoIndex(itemInfoIndex));
            }
        }

        protected override void Release()
        {
            base.Release();
            if (_scrollList != null)
            {
                _scrollList.Release();
                _scrollList = null;
            }
            // The pool only shrinks here; while the component lives, objects are only ever added.
            _itemObjectList.Clear();
            _exist = false;
        }

        protected override void DebugValue()
        {
        }
    }
}
