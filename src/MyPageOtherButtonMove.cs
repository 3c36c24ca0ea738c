/*
 * Animates the home page's secondary buttons sliding in and fading up, and keeps the friend
 * button's maintenance grey-out and badge count current. UpdateUI, run once through _Init, asks
 * MyPageOtherButtons for its enabled buttons and records each one's local position as its resting
 * place. FadeInOtherBtns places every button 100 units left of that spot, tweens it back with a
 * staggered delay, and fades its alpha from 0 to 1 on the same stagger. OnMyPageInfoReceive
 * refreshes the maintenance state and the friend badge from the latest page data.
 */
using FullSerializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// そのた(プレゼント、フレンド、カードぼっくす)ボタン移動UI用
/// </summary>
public class MyPageOtherButtonMove : MonoBehaviour
{
    [SerializeField]
    private Wizard.MyPageOtherButtons _myPageOtherBtns;
    private bool _isInit;
    /// <summary>
    /// UpdateUI replaces this with the list held by MyPageOtherButtons, not a copy of it.
    /// </summary>
    private List<UIButton> _otherBtns = new List<UIButton>();
    /// <summary>
    /// This list is index-aligned with _otherBtns and is rebuilt together with it in UpdateUI.
    /// </summary>
    private IList<Vector3> OtherBtnPosList = new List<Vector3>();

    private void Start()
    {
        _Init();
    }

    public void FadeInOtherBtns()
    {
        // Lazy initialisation covers calls that arrive before Start.
        if (!_isInit)
        {
            _Init();
        }

        UpdateMaintenance();

        // Every enabled button is made active, offset, moved back and faded, in list order.
        for (int i = 0; i < _otherBtns.Count; i++)
        {
            //アクティブ
            _otherBtns[i].gameObject.SetActive(true);

            //いったん変数の位置に置く
            _otherBtns[i].transform.localPosition = OtherBtnPosList[i] + Vector3.left * 100.0f;
            //いったんiTweenとめて
            iTween.Stop(_otherBtns[i].gameObject);
            //移動
            iTween.MoveTo(_otherBtns[i].gameObject,
            iTween.Hash(
            "position", OtherBtnPosList[i],
            "time", 0.3f,
            "delay", i * 0.02f + 0.01f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo));

            //ボタンをフェドードインさせる
            TweenAlpha.Begin(_otherBtns[i].gameObject, 0.0f, 0.0f);
            // The zero-duration Begin just before this snaps alpha to 0, so this 0.2 s tween fades
            // from transparent up to 1.
            TweenAlpha tweenAlpha1 = TweenAlpha.Begin(_otherBtns[i].gameObject, 0.2f, 1.0f);
            // Button i starts after i × 0.02 + 0.01 s, so the third button (i = 2) waits 0.05 s,
            // matching its move delay.
            tweenAlpha1.delay = i * 0.02f + 0.01f;
            // Copied to a local so the closure keeps this button rather than reading _otherBtns
            // when it later fires.
            GameObject targetObject = _otherBtns[i].gameObject;
            tweenAlpha1.onFinished.Add(new EventDelegate(() =>
            {
                //以前、SetMaintenanceButtonで、半透明にしていたものを戻す
                targetObject.GetComponent<UIButton>().defaultColor = Color.white;
            })
            );
        }
    }

    private void UpdateMaintenance()
    {
        bool friendMaintenance = Wizard.Data.MaintenanceCodeList.Contains(Wizard.NetworkDefine.MAINTENANCE_TYPE.FRIEND_MAINTENANCE);

        // The friend button is greyed only while the FRIEND_MAINTENANCE code is listed.
        UIManager.SetObjectToGrey(_myPageOtherBtns.FriendButton.gameObject, friendMaintenance, true);
    }

    /// <summary>
    /// ボタンの透明度を変更
    /// </summary>
    /// <param name="button">透明度を変更したいボタン</param>
    /// <param name="alpha">アルファ値</param>
    private void SetMaintenanceButtonAlpha(UIButton button, float alpha)
    {
        Color defaultColor = button.defaultColor;
        defaultColor.a = alpha;
        button.defaultColor = defaultColor;

        Color disabledColor = button.disabledColor;
        disabledColor.a = alpha;
        button.disabledColor = disabledColor;

        UISprite background = button.GetComponent<UISprite>();
        Color c = background.color;
        c.a = alpha;
        background.color = c;
    }

    /// <summary>
    /// Start直後はコンポーネントが取れていないので外部から呼んでもらう
    /// </summary>
    private void _Init()
    {
        if (_isInit)
        {
            return;
        }
        // The flag is set after UpdateUI, so a later call to _Init returns early.
        UpdateUI();
        _isInit = true;
    }

    public void UpdateUI()
    {
        // If _myPageOtherBtns is unassigned, the lists stay empty and FadeInOtherBtns animates
        // nothing.
        if (_myPageOtherBtns != null)
        {
            _myPageOtherBtns.Init();

            _otherBtns = _myPageOtherBtns._enableOtherButtons;

            // The list is cleared and refilled so that its positions stay index-aligned with the
            // fresh button list.
            OtherBtnPosList.Clear();
            for (int i = 0; i < _otherBtns.Count; i++)
            {
                OtherBtnPosList.Add(_otherBtns[i].transform.localPosition);
            }
            return;
        }
    }

    //**********************************
    // コールバック
    //**********************************
    public void OnMyPageInfoReceive()
    {
        UpdateMaintenance();
        UpdateFriendBadge();
    }

    private void UpdateFriendBadge()
    {
        //フレンド関連のバッジ表示
        var data = Wizard.Data.MyPage.data;
        // The badge sums pending friend applications and friend mail, and it is shown only when
        // that sum is positive.
        int badgeCount = data.ReceiveFriendApplyCount + data.ReceiveFriendMailCount;
        var isShowBadge = badgeCount > 0;
        var label = _myPageOtherBtns.FriendBadgeLabel;
        label.gameObject.SetActive(isShowBadge);
        if (isShowBadge)
        {
            // Counts above 99 show as "99+": 120 becomes "99+", while 99 itself shows "99".
            if (badgeCount > 99)
            {
                label.text = 99 + "+";
            }
            else
            {
                label.text = badgeCount.ToString();
            }
        }
    }
}
