/*
 * Showing this page item also refreshes and fades in its extra buttons, and received page info
 * goes straight to the button mover.
 */
using UnityEngine;
using UnityEngine.UI;
using Wizard;


public class MyPageItemOther : MyPageItem
{
    [SerializeField] private MyPageOtherButtonMove _otherButtonMove = default;
    [SerializeField] private MyPageOtherButtons _otherButtons = default;

    public override void Show(bool skipCardAnimation = false)
    {
        base.Show(skipCardAnimation);

        //	ボタン
        _otherButtonMove.UpdateUI();
        _otherButtonMove.FadeInOtherBtns();
    }

    public override void OnMyPageInfoReceive()
    {
        // The base handler is not called here, so only the button mover reacts to received info.
        _otherButtonMove.OnMyPageInfoReceive();
    }
}
