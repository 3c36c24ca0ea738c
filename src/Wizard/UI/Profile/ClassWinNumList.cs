/*
 * Builds and updates a bar list of win counts for class IDs 1 to 8. Create, called once, clones
 * one item per class from a hidden template and sets its class sprite. Init then scales every bar
 * against the highest win count, and ActiveOnlyClass and ActivateAll switch items between grey and
 * normal as the profile's class view changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;

namespace Wizard.UI.Profile
{
    /// <summary>
    /// クラスカードの勝率をグラフ表示するリスト
    /// </summary>
    public class ClassWinNumList : MonoBehaviour
    {
        /// <summary>
        /// 内部のクラスカードのPrefab
        /// </summary>
        [SerializeField] private GameObject _partsWinNumItem = null;

        /// <summary>
        /// タイトルラベル
        /// </summary>
        [SerializeField] private UILabel _label_title = null;

        /// <summary>
        /// クラスカードアイテムリストの親
        /// </summary>
        [SerializeField] private GameObject _obj_itemListRoot = null;

        /// <summary>
        /// クラス勝利数バー一覧
        /// </summary>
        private Dictionary<int, ClassWinNumItem> _itemDict = new Dictionary<int, ClassWinNumItem>();

        private void Awake()
        {
            _partsWinNumItem.SetActive(false);
        }

        /// <summary>
        /// 作成
        /// </summary>
        public void Create()
        {
            // テキスト
            SystemText st = Data.SystemText;
            _label_title.text = st.Get("Profile_0013");

            for (int classId = 1; classId <= 8; ++classId)
            {
                ClassWinNumItem item = NGUITools.AddChild(_obj_itemListRoot, _partsWinNumItem).GetComponent<ClassWinNumItem>();
                item.gameObject.SetActive(true);

                _itemDict.Add(classId, item);
                item.name = "Class_" + classId + "(Clone)";

                // Sprite names follow the zero-padded ID, e.g. class 4 uses "profile_time_use_04".
                item.SetSprite("profile_time_use_" + classId.ToString("00"));
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init()
        {
            // Starting at 1 keeps the divisor above zero when no class has any wins, in which case
            // every bar reads 0.
            int maxWinNum = 1;
            var classPrmDict = GameMgr.GetIns().GetDataMgr().GetClassPrmDictionary();
            foreach ( int classId in  _itemDict.Keys )
            {
                maxWinNum = Mathf.Max(maxWinNum, classPrmDict[classId].GetClassCharaWin());
            }

            foreach (int classId in _itemDict.Keys)
            {
                ClassWinNumItem item = _itemDict[classId];

                int winNum = classPrmDict[classId].GetClassCharaWin();
                item.SetWinNumLabel(winNum);
                
                // Each bar shows the class's share of the highest count, e.g. wins of 0, 5 and 10
                // give 0, 0.5 and 1.0.
                item.SetWinNumBar((float)winNum / (float)maxWinNum);
            }
        }
		
        /// <summary>
        /// 全勝利回数表示テーブルをアクティベート
        /// </summary>
        public void ActivateAll()
        {
            foreach (ClassWinNumItem item in _itemDict.Values)
            {
                UIManager.SetObjectToGrey(item.gameObject, false, true);
            }
        }

        /// <summary>
        /// 指定したClassIDのみアクティベート
        /// </summary>
        /// <param name="targetId">クラスID</param>
        public void ActiveOnlyClass(int targetId)
        {
            foreach ( int classId in  _itemDict.Keys )
            {
                // Every item other than the target is greyed and the target is restored; an ID
                // outside 1 to 8 greys them all.
                UIManager.SetObjectToGrey(_itemDict[classId].gameObject, classId != targetId, true);
            }
        }
    }
}
