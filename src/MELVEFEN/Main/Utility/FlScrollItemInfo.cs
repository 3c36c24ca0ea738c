/*
 * Holds the data index of one scroll list entry; FlScrollItemObject reads it from the parent's
 * ItemInfoList by index.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using MELVEFEN.Main.Option;
using MELVEFEN.Main.Loader;
using Spine.Unity;

namespace MELVEFEN.Main.Utility
{
    // スクロールアイテムの情報
    public class FlScrollItemInfo
    {
        private int _index = 0;
        private int _prevIndex;

        // データ番号
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }
    }

}
