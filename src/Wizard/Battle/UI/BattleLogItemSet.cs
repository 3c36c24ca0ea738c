/*
 * Gathers battle log items added in batches, then hides each one, detaches it and hands it to
 * BattleLogManager for destruction before emptying the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogItemSet
    {
        public List<BattleLogItem> _logItemList = new List<BattleLogItem>();

        public void AddLogItem(List<BattleLogItem> logItemList)
        {
            _logItemList.AddRange(logItemList);
        }

        public void DestroyAddedLogItem()
        {
            // The count is read once before the loop, so the list must not change while its items
            // are destroyed.
            for (int i = 0, max = _logItemList.Count; i < max; ++i)
            {
                if (null == _logItemList[i])
                {
                    continue; // ここは入ってない想定。入っていたら何かがおかしい。
                }

                _logItemList[i].gameObject.SetActive(false);
                _logItemList[i].transform.parent = null;

                BattleLogManager.DestroyLogItem(_logItemList[i]);
            }

            _logItemList.Clear();
        }
    }
}
