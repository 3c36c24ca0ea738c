/*
 * Runs a two-step screen for setting up a quick offline competition room. Step one picks a player
 * count (by tapping one of the count buttons, or by dragging a handle that snaps to the nearest
 * one), plus deck format, rule, watch mode, chat and an optional five-digit password. Step two
 * lists friends to invite and can search by viewer ID. On first start it loads the background and
 * count images as one asset group, then fetches the friend list, and only then draws both steps
 * and reports the scene ready. The choices live in fields shared by all handlers, and the create
 * button passes them to OCFastCompetitionManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wizard;
using Cute;

public class OCFastCompetitionCreate : UIBase
{
    public UITexture BG;

    public GameObject helpBtn;

    public GameObject[] btnNumGroup;
    public GameObject[] imgNumGroup;
    public UILabel txtNumDes;

    public GameObject btnRule;
    public UILabel txtRule;

    public GameObject btnWatchMode;
    public UILabel txtWatchMode;

    public GameObject btnTalk;
    public UILabel txtTalk;

    public GameObject btnPasswordSet;
    public UILabel passwordLabel;

    public GameObject objStep1;
    public GameObject objStep2;

    public UIInput inputDes;

    public GameObject btnNextStep;
    public GameObject btnLastStep;
    public GameObject btnCreate;
    public UIScrollView ScrollView;
    public UIGrid Grid;
    public OCFastCompetitionFriendItem Item;
    public UILabel txtCurInivte;

    public GameObject[] btnTabFriendGroup;
    public UIInput inputSearch;
    public GameObject btnSearch;
    public UILabel txtSearchDes;

    public GameObject DragItem;

    private UITexture[] texNumGroup;

    /// <summary>
    /// Vertical limits for the drag handle, taken from the first and last count buttons in initUI;
    /// onDragRuleSetting clamps the handle between them.
    /// </summary>
    private float DragMaxY;
    private float DragMinY;
    /// <summary>
    /// Local positions of the count buttons, indexed in parallel with btnNumGroup, imgNumGroup and
    /// numGroup; used both to snap the handle and to find the nearest count.
    /// </summary>
    private Vector3[] posTabNumGroup;

    private bool isDraging;

    /// <summary>
    /// Index into btnTabFriendGroup; only tab 0 shows the friend list in updateStep2.
    /// </summary>
    private int curFriendTab = 0;
    /// <summary>
    /// 0 shows step one; updateUI shows step two for any other value.
    /// </summary>
    private int curStep = 0;
    /// <summary>
    /// Filter kept across refreshes; updateStep2 shows only friends whose viewer ID contains it as
    /// a substring.
    /// </summary>
    private string searchText = "";

    /// <summary>
    /// Selectable player counts, in the same order as btnNumGroup, so button i maps to numGroup[i].
    /// </summary>
    private int[] numGroup = new int[] { 4,8,16,32,64};
    /// <summary>
    /// Holds a value from numGroup, not an index; it also caps invitations in onFriendCheckInvite.
    /// </summary>
    private int curChooseNum = 4;
    private string curPassword = "";

    /// <summary>
    /// Set to 0 by the Rotation button and 1 by the Unlimited button, and passed as is to room
    /// creation.
    /// </summary>
    private int curChooseDeckFormat = 0;
    private List<string> ruleList;
    private int curChooseRule = 0;
    private List<string> watchList;
    private int curChooseWatchMode = 0;
    private List<string> talkList;
    private int curChooseTalk = 0;
    /// <summary>
    /// Friends ticked for invitation; membership is tested with List.Contains, so it depends on
    /// UserFriend equality.
    /// </summary>
    private List<UserFriend> invitedList = new List<UserFriend>();

    private const string bgName = "bg_mausoleum_1_1";
    /// <summary>
    /// Every asset path requested in requestData, kept so onClose can release the same group.
    /// </summary>
    List<string> assetList = new List<string>();
    List<string> textureNames = new List<string>();
    private int searchCode = 0;
    private List<UserFriend> curFriendList = new List<UserFriend>();
    [SerializeField]
    private NguiObjs ButtonRotation;
    [SerializeField]
    private NguiObjs ButtonUnlimited;
    /// <summary>
    /// Hides the footer and adds a top bar, then runs initUI (which starts loading) before wiring
    /// the click handlers.
    /// </summary>
    public override void onFirstStart()
    {
        IsShowFooterMenu = false;
        UIManager.GetInstance().ShowFooterMenu(false);
    
        UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
        param.MyPageMenuIndex = 2;
        GameObject topBar = UIManager.GetInstance().CreateTopBar(gameObject, Data.SystemText.Get("Nt_Offline_006"), UIManager.ViewScene.MyPage, true, param).gameObject;
        initUI();
        initEventListener();
        base.onFirstStart();
    }
    protected override void onClose()
    {
        Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
        base.onClose();
    }

    /// <summary>
    /// Sets the format button texts and builds the choice lists; the curChoose fields hold indices
    /// into ruleList, watchList and talkList. textureNames needs an entry for each count button,
    /// because requestData indexes it by texNumGroup.
    /// </summary>
    void Awake()
    {
        ButtonRotation.labels[0].text = FormatBehaviorManager.GetFormatName(Format.Rotation);
        ButtonUnlimited.labels[0].text = FormatBehaviorManager.GetFormatName(Format.Unlimited);
        ruleList = new List<string> { Data.SystemText.Get("Nt_Offline_200"), Data.SystemText.Get("RoomBattle_0077"), Data.SystemText.Get("RoomBattle_0078") };
        watchList = new List<string> { Data.SystemText.Get("Nt_Offline_039"), Data.SystemText.Get("Nt_Offline_040"), Data.SystemText.Get("Nt_Offline_041") };
        talkList = new List<string> { Data.SystemText.Get("Nt_Offline_013"), Data.SystemText.Get("Nt_Offline_014") };

        textureNames = new List<string>
        {
            "nt_offline_race_created_pic_4",
             "nt_offline_race_created_pic_8",
            "nt_offline_race_created_pic_16",
            "nt_offline_race_created_pic_32",
            "nt_offline_race_created_pic_64"
        };

    }

    void initUI()
    {
        // Widens the background on the screens these two checks select.
        if (UIManager.IsIphoneX || UIManager.IsBlow1_5Rate())
        {
            BG.width = 1800;
        }

        if(curStep == 0)
        {
            objStep1.SetActive(true);
            objStep2.SetActive(false);
        }
        else
        {
            objStep1.SetActive(false);
            objStep2.SetActive(true);
        }

        // The handle starts nearly transparent (alpha 1/255) and not dragging; onPressRuleSetting
        // makes it opaque while held.
        UISprite dragSprite = DragItem.GetComponent<UISprite>();
        isDraging = false;
        dragSprite.alpha = 1f / 255f;

        // Requires btnNumGroup to be non-empty and imgNumGroup to be at least as long.
        int numCount = btnNumGroup.Length;

        posTabNumGroup = new Vector3[numCount];
        texNumGroup = new UITexture[numCount];
        for (int i = 0; i < posTabNumGroup.Length; i++)
        {
            posTabNumGroup[i] = btnNumGroup[i].transform.localPosition;
            texNumGroup[i] = imgNumGroup[i].GetComponent<UITexture>();
        }
        // Assumes the buttons run with y decreasing from first to last, so the last gives the
        // lower bound.
        DragMinY = posTabNumGroup[numCount - 1].y;
        DragMaxY = posTabNumGroup[0].y;

        inputDes.defaultText = Data.SystemText.Get("Nt_Offline_044");
        // Prefills the description with a template holding the player's name; onClickCreateBtn
        // uses the same template when the field is left empty.
        inputDes.value = Data.SystemText.Get("Nt_Offline_121",new string[] { PlayerStaticData.UserName });

        // The UI is drawn and the scene marked ready only after the assets and the friend list
        // have arrived.
        requestData(() =>
        {
            updateUI();
            UIManager.GetInstance().OnReadyViewScene(true, null, null);
        });
    }

    void initEventListener()
    {
        UIEventListener.Get(helpBtn).onClick = onClickHelp;

        for(int i=0;i< btnNumGroup.Length; i++)
        {
            UIEventListener.Get(btnNumGroup[i]).onClick = onClickNumGroup;
        }

        for(int i=0;i< btnTabFriendGroup.Length; i++)
        {
            UIEventListener.Get(btnTabFriendGroup[i]).onClick = onClickTabFriend;
        }
        UIEventListener.Get(btnRule).onClick = onClickRuleSetting;
        UIEventListener.Get(btnWatchMode).onClick = onClickWatchSetting;
        UIEventListener.Get(btnTalk).onClick = onClickTalkSetting;

        UIEventListener.Get(btnPasswordSet).onClick = onClickPasswordSetBtn;
        UIEventListener.Get(btnCreate).onClick = onClickCreateBtn;
        UIEventListener.Get(btnNextStep).onClick = onClickNextStep;
        UIEventListener.Get(btnLastStep).onClick = onClickLastStep;
        UIEventListener.Get(btnSearch).onClick = onClickSearch;

        UIEventListener.Get(DragItem).onPress = onPressRuleSetting;
        UIEventListener.Get(DragItem).onDrag = onDragRuleSetting;
        UIEventListener.Get(DragItem).onDragEnd = onDragRuleSettingEnd;

        // Clears earlier onChange delegates so onChangeDes is the only one.
        inputDes.onChange.Clear();
        EventDelegate.Add(inputDes.onChange, onChangeDes);
        // Each format button sets the format index and refreshes which of the two buttons is
        // enabled.
        ButtonRotation.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            curChooseDeckFormat = 0;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            updateDeckFormatContents();
        }));
        ButtonUnlimited.buttons[0].onClick.Add(new EventDelegate(() =>
        {
            curChooseDeckFormat = 1;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
            updateDeckFormatContents();
        }));
    }

    /// <summary>
    /// Strips line breaks so the description stays on a single line.
    /// </summary>
    void onChangeDes()
    {
        string st = inputDes.value;
        st = st.Replace("\n", "");
        inputDes.value = st;
    }

    /// <summary>
    /// Pressing makes the handle opaque and flags dragging, which hides the chosen button's
    /// highlight sprite in updateStep1. Release restores the faint alpha. In both cases the count
    /// follows the nearest slot.
    /// </summary>
    void onPressRuleSetting(GameObject go, bool isPress)
    {
        UISprite sprite = go.GetComponent<UISprite>();
        if (isPress)
        {
            isDraging = true;
            sprite.alpha = 255f / 255f;
        }
        else
        {
            isDraging = false;
            sprite.alpha = 1f / 255f;
        }
        curChooseNum = numGroup[getDragItemIndex()];
        updateStep1();
    }

    /// <summary>
    /// Returns the index of the count button whose y is closest to the handle. Because the
    /// comparison is strict, a tie goes to the lower index. Example: with slots at y 200, 100 and 0
    /// and the handle at 60, the distances are 140, 40 and 60, so index 1 wins.
    /// </summary>
    int getDragItemIndex()
    {
        float curY = DragItem.transform.localPosition.y;

        int curIdx = 0;
        float curDis = float.MaxValue;
        for(int i = 0; i < posTabNumGroup.Length; i++)
        {
            float tempY = posTabNumGroup[i].y;
            float tempdis = Mathf.Abs(curY - tempY);
            if(tempdis < curDis)
            {
                curDis = tempdis;
                curIdx = i;
            }
        }
        return curIdx;
    }
    /// <summary>
    /// On release the handle snaps to the full position of the nearest slot.
    /// </summary>
    void onDragRuleSettingEnd(GameObject go)
    {
        isDraging = false;
        go.transform.localPosition = posTabNumGroup[getDragItemIndex()];
        go.GetComponent<UISprite>().alpha = 1f / 255f;
        updateStep1();
    }
    /// <summary>
    /// Only the vertical drag delta moves the handle, leaving x as it is. The handle is clamped to
    /// DragMinY..DragMaxY and the count updates live during the drag.
    /// </summary>
    void onDragRuleSetting(GameObject go,Vector2 vec)
    {
        isDraging = true;
        var vector = new Vector3(0,vec.y);
        Vector3 pos = go.transform.localPosition + vector;
        if (pos.y > DragMaxY)
        {
            pos.y = DragMaxY;
        }
        else if (pos.y < DragMinY)
        {
            pos.y = DragMinY;
        }
        go.transform.localPosition = pos;
        curChooseNum = numGroup[getDragItemIndex()];
        updateStep1();
    }

    /// <summary>
    /// Queues the background path and one texture path per count button, loads them as a group, and
    /// assigns them to BG and texNumGroup. It then requests friend info and copies the friend list
    /// before invoking callback. The load-time lookups pass an extra true argument, unlike the
    /// queued paths.
    /// </summary>
    void requestData(Action callback)
    {
        var resMgr = Cute.Toolbox.ResourcesManager;
        string bg = resMgr.GetAssetTypePath(bgName, ResourcesManager.AssetLoadPathType.StoryBackground);
        assetList.Add(bg);

        for(int i = 0; i < texNumGroup.Length; i++)
        {
            string temp = textureNames[i];
            string path = resMgr.GetAssetTypePath(temp, ResourcesManager.AssetLoadPathType.OfflineCompetition);
            assetList.Add(path);
        }


        resMgr.StartCoroutine_LoadAssetGroupAsync(assetList, () =>
        {
            BG.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(bgName, ResourcesManager.AssetLoadPathType.StoryBackground, true)) as Texture;
            for(int i = 0; i < texNumGroup.Length; i++)
            {
                string temp = textureNames[i];
                texNumGroup[i].mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(temp, ResourcesManager.AssetLoadPathType.OfflineCompetition, true)) as Texture;
            }


            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new FriendInfoTask(), (Cute.NetworkTask.ResultCode result) =>
            {
                // Copies the list so that inserts made by search do not touch Data.FriendInfo.
                curFriendList = new List<UserFriend>(Data.FriendInfo.data.friendList);
                callback.Call();
            }));
        }, true);
    }

    /// <summary>
    /// Toggles the step panels and redraws both steps, including the hidden one.
    /// </summary>
    void updateUI()
    {
        if (curStep == 0)
        {
            objStep1.SetActive(true);
            objStep2.SetActive(false);
        }
        else
        {
            objStep1.SetActive(false);
            objStep2.SetActive(true);
        }
        updateStep1();
        updateStep2();
    }

    /// <summary>
    /// Redraws step one from the fields: the choice texts, the password label and lock sprites,
    /// and, among the count buttons, the highlight and count image for the chosen one only.
    /// </summary>
    void updateStep1()
    {
        updateDeckFormatContents();

        txtRule.text = ruleList[curChooseRule];
        txtWatchMode.text = watchList[curChooseWatchMode];
        txtTalk.text = talkList[curChooseTalk];

        UIButton buttonPassword = btnPasswordSet.GetComponent<UIButton>();
        if (!string.IsNullOrEmpty(curPassword))
        {
            passwordLabel.text = curPassword;
            buttonPassword.normalSprite = "nt_offline_race_created_btn_lock_off";
            buttonPassword.pressedSprite = "nt_offline_race_created_btn_lock_off_on";
        }
        else
        {
            passwordLabel.text = Data.SystemText.Get("Nt_Offline_067");
            buttonPassword.normalSprite = "nt_offline_race_btn_unlock_on_off";
            buttonPassword.pressedSprite = "nt_offline_race_btn_unlock_on";
        }

        for (int i=0;i< btnNumGroup.Length; i++)
        {
            GameObject btnSpObj = btnNumGroup[i].transform.Find("sp").gameObject;
            // While dragging, even the chosen button's highlight stays hidden; only its count
            // image shows.
            if (numGroup[i] == curChooseNum)
            {
                if(!isDraging)
                {
                    btnSpObj.SetActive(true);
                }
                else
                {
                    btnSpObj.SetActive(false);
                }
                
                imgNumGroup[i].SetActive(true);
                // i + 2 equals log2 of the count: 4 gives 2, 8 gives 3, and so on up to 64, which
                // gives 6.
                txtNumDes.text = Data.SystemText.Get("Nt_Offline_140", new string[] { (i + 2).ToString() });
            }
            else
            {
                btnSpObj.SetActive(false);
                imgNumGroup[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides every existing grid child, then reuses them in order for the visible friends. It adds
    /// copies of Item only when the list is longer, so the children act as a pool and are never
    /// destroyed.
    /// </summary>
    void updateStep2()
    {
        int count = Grid.transform.childCount;
        for(int i=0;i< count; i++)
        {
            Grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (curFriendTab == 0)
        {
            List<UserFriend> showFriendList = new List<UserFriend>(curFriendList);
            if (!string.IsNullOrEmpty(searchText))
            {
                for (int i = showFriendList.Count - 1; i >= 0; i--)
                {
                    if (!showFriendList[i].viewerId.ToString().Contains(searchText))
                    {
                        showFriendList.RemoveAt(i);
                    }
                }
                // Empties the search box but keeps searchText, so the filter still applies on
                // later refreshes.
                inputSearch.value = string.Empty;
            }

            for (int i = 0; i < showFriendList.Count; i++)
            {
                GameObject tempObj;
                if (i < count)
                {
                    tempObj = Grid.transform.GetChild(i).gameObject;
                }
                else
                {
                    tempObj = NGUITools.AddChild(Grid.gameObject, Item.gameObject);
                }
                tempObj.SetActive(true);
                UserFriend userFriend = showFriendList[i];
                // Items for invited friends are drawn ticked.
                if (invitedList.Contains(userFriend))
                {
                    tempObj.GetComponent<OCFastCompetitionFriendItem>().UpdateUI(userFriend, i + 2, onFriendCheckInvite, true);
                }
                else
                {
                    tempObj.GetComponent<OCFastCompetitionFriendItem>().UpdateUI(userFriend, i + 2, onFriendCheckInvite, false);
                }
            }
            Grid.Reposition();

            // An empty result shows a message. Other tabs always show it and display no items,
            // since all were hidden above.
            if(showFriendList.Count <= 0)
            {
                txtSearchDes.text = Data.SystemText.Get("Nt_Offline_146");
            }
            else
            {
                txtSearchDes.text = "";
            }
        }
        else
        {
            txtSearchDes.text = Data.SystemText.Get("Nt_Offline_146");
        }

        // Shows invited friends plus one against the chosen count, e.g. 2 invited with 8 chosen
        // shows "3/8".
        txtCurInivte.text = (invitedList.Count + 1) + "/" + curChooseNum;
        inputSearch.defaultText = Data.SystemText.Get("Nt_Offline_145");

        for (int i=0;i< btnTabFriendGroup.Length; i++)
        {
            // Every tab button is disabled; the current tab is drawn pressed and the others
            // normal.
            UIButton button = btnTabFriendGroup[i].GetComponent<UIButton>();
            if(curFriendTab == i)
            {
                button.enabled = false;
                button.SetState(UIButtonColor.State.Pressed,true);
            }
            else
            {
                button.enabled = false;
                button.SetState(UIButtonColor.State.Normal, true);
            }
        }
    }

    /// <summary>
    /// Toggles an invitation. Once invitedList.Count + 1 reaches the count, adding is refused with
    /// a dialog: with 4 chosen, a fourth friend is refused after three are ticked. The list is
    /// redrawn in every case.
    /// </summary>
    void onFriendCheckInvite(OCFastCompetitionFriendItem item)
    {
        UIButton button = item.BtnInviteTick.GetComponent<UIButton>();
        if (invitedList.Contains(item.myFriend))
        {
            item.isCheck = false;
            button.enabled = false;
            button.SetState(UIButtonColor.State.Normal,true);
            invitedList.Remove(item.myFriend);
        }
        else
        {
            if (invitedList.Count + 1>=curChooseNum)
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
                dialog.SetText(Data.SystemText.Get("Nt_Offline_144"), false);
                dialog.SetTextAlignment(NGUIText.Alignment.Center);
                dialog.SetPanelDepth(3000);
                dialog.SetSize(DialogBase.Size.S);
            }
            else
            {
                item.isCheck = true;
                button.enabled = false;
                button.SetState(UIButtonColor.State.Pressed, true);
                invitedList.Add(item.myFriend);
            }
        }
        updateStep2();
    }

    void onClickHelp(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(Data.SystemText.Get("Nt_Url_027"));
    }

    /// <summary>
    /// Finds the clicked button's index, sets the count from numGroup and moves the handle onto
    /// that button.
    /// </summary>
    void onClickNumGroup(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
        for (int i=0;i< btnNumGroup.Length; i++)
        {
            GameObject btnSpObj = btnNumGroup[i].transform.Find("sp").gameObject;
            if(btnNumGroup[i] == btn)
            {
                curChooseNum = numGroup[i];
                DragItem.transform.localPosition = btn.transform.localPosition;
                break;
            }
        }
        updateStep1();
    }

    /// <summary>
    /// Disables the button for the chosen format and enables the other: 0 disables Rotation, 1
    /// disables Unlimited.
    /// </summary>
    void updateDeckFormatContents()
    {
        bool isUnlimited = curChooseDeckFormat == 0;
        ButtonRotation.buttons[0].isEnabled = !isUnlimited;
        ButtonUnlimited.buttons[0].isEnabled = isUnlimited;
    }

    /// <summary>
    /// Scrolling the drumroll only updates the local lastType. curChooseRule and its label change
    /// only when the decision button is pressed, so closing the dialog any other way keeps the old
    /// rule.
    /// </summary>
    void onClickRuleSetting(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        int lastType = curChooseRule;
        Action<int> rule = (int i) => { lastType = i; };

        DialogBase dialog = DrumrollDialog.Create(ruleList,curChooseRule, rule);
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_011"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dialog.onPushButton1 = () =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            curChooseRule = lastType;
            txtRule.text = ruleList[curChooseRule];
        };
    }

    /// <summary>
    /// Same commit-on-decision pattern as the rule dialog, for watch mode.
    /// </summary>
    void onClickWatchSetting(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        int lastType = curChooseWatchMode;
        Action<int> watch = (int i) => { lastType = i; };

        DialogBase dialog = DrumrollDialog.Create(watchList,curChooseWatchMode, watch);
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_038"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dialog.onPushButton1 = () =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            curChooseWatchMode = lastType;
            txtWatchMode.text = watchList[curChooseWatchMode];
        };
    }

    /// <summary>
    /// Same commit-on-decision pattern as the rule dialog, for chat.
    /// </summary>
    void onClickTalkSetting(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        int lastType = curChooseTalk;
        Action<int> talk = (int i) => { lastType = i; };

        DialogBase dialog = DrumrollDialog.Create(talkList, curChooseTalk, talk);
        dialog.SetTitleLabel(Data.SystemText.Get("Nt_Offline_012"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dialog.onPushButton1 = () =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            curChooseTalk = lastType;
            txtTalk.text = talkList[curChooseTalk];
        };
    }

    /// <summary>
    /// Opens a five-digit ID input. Confirming stores the number zero-padded (42 becomes "00042")
    /// and shows the locked sprites. Closing without choosing clears the password and shows the
    /// unlocked sprites.
    /// </summary>
    void onClickPasswordSetBtn(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        var text = Data.SystemText;
        var dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.XL);
        dialog.SetTitleLabel(text.Get("Nt_Offline_047"));
        dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dialog.SetPanelDepth(500);
        IDInput m_RoomInput = IDInput.Create(dialog.gameObject);
        m_RoomInput.CurrentDialogBase = dialog;
        m_RoomInput.InitInputID(5);

        UIButton button = btn.GetComponent<UIButton>();
        dialog.onPushButton1 = () =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            curPassword = string.Format("{0:D5}", m_RoomInput.InputID);
            passwordLabel.text = curPassword;
            button.normalSprite = "nt_offline_race_created_btn_lock_off";
            button.pressedSprite = "nt_offline_race_created_btn_lock_off_on";
        };

        dialog.onCloseWithoutSelect = () =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
            curPassword = string.Empty;
            passwordLabel.text = text.Get("Nt_Offline_067");
            button.normalSprite = "nt_offline_race_btn_unlock_on_off";
            button.pressedSprite = "nt_offline_race_btn_unlock_on";
        };
    }

    /// <summary>
    /// A non-empty description must be 4 to 32 characters long and pass EnvSDK's nickname review;
    /// otherwise a dialog opens and nothing is created. An empty description is replaced by the
    /// default name template. Chat index 0 is passed as true.
    /// </summary>
    void onClickCreateBtn(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        var text = Data.SystemText;
        string des = inputDes.value;
        if (des.Length > 0)
        {
            if (des.Length < 4 || des.Length > 32)
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(DialogBase.Size.S);
                dialog.SetTitleLabel(text.Get("Nt_Offline_044"));
                dialog.SetText(text.Get("Nt_Offline_120"), false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
                dialog.SetPanelDepth(500);
                return;
            }

            if (!EnvSDK.instance.ReviewNickname(des, null, 15))
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
                dialog.SetText(Data.SystemText.Get("Nt_Offline_131"), false);
                dialog.SetTextAlignment(NGUIText.Alignment.Center);
                dialog.SetPanelDepth(3000);
                dialog.SetSize(DialogBase.Size.S);
                return;
            }

            OCFastCompetitionManager.GetInstance().CreateOCFastRoom(curChooseNum, curChooseWatchMode, 0, curChooseRule, curChooseDeckFormat, curChooseTalk == 0 ? true : false, des, curPassword, invitedList);
            return;
        }

        des = text.Get("Nt_Offline_121", new string[] { PlayerStaticData.UserName });
        OCFastCompetitionManager.GetInstance().CreateOCFastRoom(curChooseNum, curChooseWatchMode, 0, curChooseRule, curChooseDeckFormat, curChooseTalk == 0 ? true : false, des, curPassword, invitedList);
    }

    /// <summary>
    /// Moves to the friend step and refreshes its list.
    /// </summary>
    void onClickNextStep(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        curStep = 1;
        objStep1.SetActive(false);
        objStep2.SetActive(true);
        updateStep2();
    }

    void onClickLastStep(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        curStep = 2;
        objStep1.SetActive(true);
        objStep2.SetActive(false);
    }

    /// <summary>
    /// Records the clicked tab's index, redraws, and scrolls back to the top.
    /// </summary>
    void onClickTabFriend(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

        for (int i=0;i< btnTabFriendGroup.Length; i++)
        {
            UIButton button = btnTabFriendGroup[i].GetComponent<UIButton>();
            if(btn == btnTabFriendGroup[i])
            {
                curFriendTab = i;
                break;
            }
        }
        updateStep2();
        ScrollView.ResetPosition();
    }

    /// <summary>
    /// Input that parses as an integer and is exactly nine characters long is treated as a viewer
    /// ID. If a friend already has that ID, the list is just filtered; otherwise the user is
    /// fetched and inserted at the front of curFriendList, and both failure callbacks clear the
    /// filter. Any other input is applied at once as a substring filter.
    /// </summary>
    void onClickSearch(GameObject btn)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        searchText = inputSearch.value;
        int inputId = 0;
        if (int.TryParse(searchText, out inputId) && searchText.Length == 9)
        {
            for (int i = curFriendList.Count - 1; i >= 0; i--)
            {
                if (curFriendList[i].viewerId == inputId)
                {
                    updateStep2();
                    return;
                }
            }

            var task = new FriendUserSearchTask();
            task.SetParameter(inputId);
            StartCoroutine(Toolbox.NetworkManager.Connect(task,
            (NetworkTask.ResultCode result) =>
            {
                curFriendList.Insert(0, Data.SearchUserInfo.data.user);
                updateStep2();
            },
            (NetworkTask.ResultCode result) =>
            {
                searchText = "";
            },
            (int errorCode) =>
            {
                searchText = "";
            }
            ));
        }
        else
        {
            updateStep2();
        }
        ScrollView.ResetPosition();
    }
}
