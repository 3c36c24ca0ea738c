/*
 * Base for the arena entry panel. When enabled, it waits until the my-page request has finished,
 * runs the subclass's _initFunc, then wires the entry and resume buttons and shows whichever one
 * fits the join state. Subclasses supply _initFunc, _resumeFunc, _isJoinFunc and _freeeEntryFunc,
 * and build the dialog contents through EntryDialogCreate. _isJoinFunc and _resumeFunc must be set
 * by the time the wait ends, because they are called without null checks. The entry button either
 * runs the free-entry delegate or opens a close-only dialog holding an instance of the
 * ArenaEntryDialog prefab.
 */
using System;
using System.Collections;
using UnityEngine;
using Cute;
using Wizard;
using ZXing;
using static Cute.Toolbox;
using static Cute.ResourcesManager;
using System.Collections.Generic;
using Wizard.Scripts.Network.Task.Arena.TwoPick;

public abstract class ArenaEntryBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject        ArenaEntryDialog;   // アリーナエントリーダイアログプレファブ
    [SerializeField]
    protected UIButton          ButtonEntry;        // アリーナエントリーボタンのScript
    [SerializeField]
    protected UIButton          ButtonResume;       // アリーナ再開ボタンのScript
    [SerializeField]
    protected GameObject        HeadLineObject;

    private UIWidget[]      _headlineWidgetArray;
    private Color[]         _headlineWidgetDefaultColorArray;
    private const float     GLAY_SCALE = 0.33f;

    private Coroutine   _initCoroutine;

    protected bool      _isFreeEntry;
    protected string[]  _labelsText;
    protected string    _entryDialogTitleText;
    protected Action    _initFunc;
    protected Action    _resumeFunc;
    protected Func<bool>    _isJoinFunc;
    protected Action    _freeeEntryFunc;
    

    protected abstract void EntryDialogCreate(GameObject inDialog);

    /// <summary>
    /// Caches every UIWidget under costRootObject together with its starting colour, index for
    /// index, so the two arrays stay parallel.
    /// </summary>
    protected virtual void EntryBaseInit(GameObject costRootObject)
    {
        _headlineWidgetArray = costRootObject.transform.GetComponentsInChildren<UIWidget>();
        _headlineWidgetDefaultColorArray = new Color[_headlineWidgetArray.Length];
        for (int i = 0; i < _headlineWidgetArray.Length; ++i)
        {
            _headlineWidgetDefaultColorArray[i] = _headlineWidgetArray[i].color;
        }
    }

    private void OnEnable()
    {
        // The coroutine runs on the UIManager rather than on this component, so disabling this
        // object does not stop it; OnDestroy stops the handle stored by the latest enable.
        _initCoroutine = UIManager.GetInstance().StartCoroutine(_InitCoroutine());
    }

    private void OnDestroy()
    {
        if (_initCoroutine != null)
        {
            var uiManager = UIManager.GetInstance();
            if (uiManager != null) uiManager.StopCoroutine(_initCoroutine);
        }
    }

    // 準備完了まで待つのでコルーチン化（ここで返ってこない場合は永久スタックします）
    private IEnumerator _InitCoroutine()
    {
        while (!MyPageMenu.IsMyPageRequestEnd)
        {
            yield return null;
        }
        if (_initFunc != null)
        {
            _initFunc();
        }
        // Clearing first keeps repeated enables from stacking a second handler on the button.
        ButtonEntry.onClick.Clear();
        ButtonEntry.onClick.Add(new EventDelegate(delegate()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // With a free entry, the delegate replaces the whole cost dialog and nothing else is
            // built.
            if (_isFreeEntry)
            {
                _freeeEntryFunc();
                return;
            }
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(_entryDialogTitleText);
            GameObject gameObj = GameObject.Instantiate(ArenaEntryDialog) as GameObject;
            // EntryDialogCreate runs on the fresh instance before ParentDialog is set; the prefab
            // must carry an ArenaEntryDialogBase component for the next line to succeed.
            EntryDialogCreate(gameObj);
            gameObj.GetComponent<ArenaEntryDialogBase>().ParentDialog = dialog;
            dialog.SetObj(gameObj.gameObject);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
        }));

        ButtonResume.onClick.Clear();
        ButtonResume.onClick.Add(new EventDelegate(delegate()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
            _resumeFunc();
        }));
        UpdateEntryResumeButton();
    }

    protected void UpdateEntryResumeButton()
    {
        // For a TwoPickEntry the entry button always stays hidden and only resume can show; other
        // subclasses show exactly one of the two buttons.
        var isJoin = _isJoinFunc();
        if (this is TwoPickEntry)
        {
            ButtonEntry.gameObject.SetActive(false);
        }
        else
        {
            ButtonEntry.gameObject.SetActive(!isJoin);
        }
        ButtonResume.gameObject.SetActive(isJoin);

        if (this is TwoPickEntry)
        {
            if (isJoin)
            {
                HeadLineObject.SetActive(false);
                if (HeadLineObject2 != null) HeadLineObject2.SetActive(true);
                // 再じゅん通信しないとだめぽ
                Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(new TopTask(), (result) =>
                {
                    // After TopTask completes, the label gets the finished count over five; for
                    // example, three results pass "3/5" as the format argument.
                    if (LabelBattleCount != null) LabelBattleCount.text = Wizard.Data.SystemText.Get("Nt_Arena_001", Data.TwoPickInfo.battleResult.resultList.Count + "/" + 5);
                }));
            }
            else
            {
                HeadLineObject.SetActive(true);
                if (HeadLineObject2 != null) HeadLineObject2.SetActive(false);
            }
        }
    }

    [SerializeField]
    private GameObject HeadLineObject2;
    [SerializeField]
    private UILabel LabelBattleCount;
}
