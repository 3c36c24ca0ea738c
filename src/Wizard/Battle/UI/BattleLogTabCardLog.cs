/*
 * Card log tab: entries stay in ascending order of their numeric names, and each added card takes
 * the next number so it lands last. Show therefore only repositions the grid and never renames the
 * entries.
 */
using System;
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabCardLog : BattleLogTabBase
    {
        protected bool _firstAddItem = true;


        virtual protected void Start()
        {
            // Custom sorting makes UIGrid use onCustomSort. Because int.Parse throws on a
            // non-numeric name, every child of the grid needs a numeric name.
            this.LogGrid.sorting = UIGrid.Sorting.Custom;
            this.LogGrid.onCustomSort = new Comparison<Transform>((a, b) =>
            {
                return int.Parse(a.gameObject.name).CompareTo(
                    int.Parse(b.gameObject.name) // 昇順
                );
            });
        }


        override public void Show()
        {
            this.MainPanelTitle.text = Data.SystemText.Get("BattleLog_0138");
            this._lowerLine.gameObject.SetActive(true);
            this.SortLogItem();
            this.ScrollView.ResetPosition();
        }



        public virtual void OnAddItem(BattleCardBase card)
        {
            // The card's entry joins the grid, named by its place in the order.
            BattleLogItem item = BattleLogManager.CreateLogItem();
            BattleManagerBase battleMgr = BattleManagerBase.GetIns();
            item.Setup(card, battleMgr.BattlePlayer, battleMgr, BattleLogManager.GetInstance(), card.IsPlayer);
            // With three entries already in the grid, the new item is named "4" and sorts last.
            item.name = (this.LogGrid.transform.childCount + 1).ToString();
            this.LogGrid.AddChild(item.transform);
            item.gameObject.SetActive(true);

            // Only the first added entry resets the scroll position, so later additions do not
            // move the view.
            if (this._firstAddItem)
            {
                this._firstAddItem = false;
                this.ScrollView.ResetPosition();
            }
        }


        /// <summary>
        /// The names assigned in OnAddItem are kept, unlike the base version, which renames
        /// children by sibling index.
        /// </summary>
        override public void SortLogItem()
        {
            this.LogGrid.Reposition();
        }

    }
}
