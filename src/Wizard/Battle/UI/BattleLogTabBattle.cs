/*
 * Battle tab: Show sets its title, shows the lower line and every log entry, registers swipe
 * handling, caches the default Y on the first show, and then scrolls to the newest entry.
 */
using System;
using UnityEngine;

namespace Wizard.Battle.UI
{
    public class BattleLogTabBattle : BattleLogTabBase
    {

        void Start()
        {
            // The comparer weighs a's sibling index against the number in b's name, which
            // SortLogItem sets to b's index plus one.
            this.LogGrid.onCustomSort = new Comparison<Transform>((a, b) =>
            {
                return a.GetSiblingIndex().CompareTo(
                    int.Parse(b.gameObject.name)
                );
            });
        }


        override public void Show()
        {
            this.MainPanelTitle.text = Data.SystemText.Get("Battle_0442");
            this._lowerLine.gameObject.SetActive(true);
            this.BattleWindow.GetComponent<BattleLogWindow>().SetSwipeEvent();
            this.SetActiveLogItemAll(true);

            // The Y is cached only on the first Show, and later shows reuse it.
            if (this._isPosYDefaultCached == false)
            {
                this.CachePosY();
            }

            this.ScrollBottom();
        }
    }
}
