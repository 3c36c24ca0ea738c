/*
 * Builds a vertical list of banner items from BannerInfo records and binds each item's click to an
 * action chosen by the record's Click string. SetBannerData copies the records and starts LoadUI,
 * which runs CreateBannerImage. That coroutine clears the grid and creates one item per record,
 * then calls _OnInitializeItem on each item; this starts a texture-polling coroutine and passes
 * the item to JumpHandle. Click handlers read _bannerList by index when the click happens, not
 * when they are bound, so replacing the list changes what an existing item's click reads. Almost
 * every handler ignores the click while isFirsTips reports the home menu's first-guide flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Zenvalor;
using UnityEngine;
using Wizard;

public class NtBannerList : MonoBehaviour
{
    /// <summary>
    /// Rebuilds the grid. With an empty list it stops before touching existing children, so the old
    /// items remain. Otherwise it destroys every grid child and creates one item per record. It
    /// then requests any textures the helper lacks and decides whether the content needs scrolling.
    /// </summary>
    protected IEnumerator CreateBannerImage()
    {
        this._loadAssetList = new List<string>();
        if (this._bannerList.Count == 0)
        {
            yield break;
        }
        // Indexing by i while destroying is fine here: Unity defers Destroy until the end of the
        // frame, so childCount does not change during the loop.
        for (int i = 0; i < this.GridContents.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.GridContents.transform.GetChild(i).gameObject);
        }
        // Waits for the end of the frame so the deferred destructions above take effect before new
        // children are added under the grid.
        yield return new WaitForEndOfFrame();
        List<GameObject> bannerObjects = new List<GameObject>();
        for (int j = 0; j < this._bannerList.Count; j++)
        {
            GameObject bannerItem = UnityEngine.Object.Instantiate<GameObject>(this._bannerImagePrefab);
            bannerItem.GetComponent<NtActivityMatchData>();
            // SetParent keeps the world transform by default. Scale and local position are reset
            // afterwards so each item sits at unit scale inside the grid.
            bannerItem.transform.SetParent(this.GridContents.transform);
            bannerItem.transform.localScale = Vector3.one;
            bannerItem.transform.localPosition = Vector3.zero;
            bannerObjects.Add(bannerItem);
            // j serves as both the item's name and its index into _bannerList; realIndex is always
            // 0 on this path.
            this._OnInitializeItem(bannerItem, j, 0);
        }
        this.GridContents.enabled = true;
        for (int l = 0; l < this._bannerList.Count; l++)
        {
            // Keeps only the text after the last '/'. For example "banner/event/a01" gives "a01".
            // With no slash, LastIndexOf returns -1 and the whole name is kept. The helper is
            // checked by this short name but downloads by the full ImageName, and RefreshImg polls
            // the same short name.
            string imageName = this._bannerList[l].ImageName.Substring(this._bannerList[l].ImageName.LastIndexOf("/") + 1);
            if (!NtBannerTextureHelper.instance.ContainTexture(imageName))
            {
                NtBannerTextureHelper.instance.DownloadTexture(this._bannerList[l].ImageName);
            }
        }
        UIPanel scrollPanel = this.ScrollViewObject.GetComponent<UIPanel>();
        int bannerCount = this._bannerList.Count;
        // Content height is item count times the grid's cell height plus a 10-unit margin; for
        // example, 3 banners with cellHeight 200 give 610.
        float contentHeight = (float)bannerCount * this.GridContents.cellHeight + 10f;
        // When the panel is taller than the content, nothing can scroll. The scroll area is
        // hidden, the view is snapped back, and each item's UIDragScrollView is turned off so
        // dragging a banner does not move the view. Otherwise the scroll area is shown.
        if (scrollPanel.height > contentHeight)
        {
            this.ScrollAreaObject.SetActive(false);
            this.ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
            bannerObjects.ForEach(delegate(GameObject obj)
            {
                UIDragScrollView dragScrollView = obj.GetComponent<UIDragScrollView>();
                if (dragScrollView != null)
                {
                    dragScrollView.enabled = false;
                }
            });
        }
        else
        {
            this.ScrollAreaObject.SetActive(true);
        }
        yield break;
    }

    /// <summary>
    /// Returns MyPageMenu's IsFirstGuid flag, or false when no MyPageMenu instance exists. Click
    /// handlers ignore the click while this is true.
    /// </summary>
    public bool isFirsTips()
    {
        bool result = false;
        if (MyPageMenu.Instance != null)
        {
            result = MyPageMenu.Instance.IsFirstGuid;
        }
        return result;
    }

    /// <summary>
    /// Response callback for the request made in OpenColosseumRound. It ignores the result code and
    /// decides from the shared arena data. Under the TwoPick rule, having joined is enough. Under
    /// any other rule the player must have joined and also entered a deck. Ready players go
    /// straight to the Colosseum scene; the others are routed through MyPageMenu and it switches to
    /// menu 3.
    /// </summary>
    private void ColosseumEntryInfoConnectSuccess(NetworkTask.ResultCode error)
    {
        bool isReady = false;
        if (Wizard.Data.ArenaData.ColosseumData.Rule == ArenaColosseum.eRule.TwoPick)
        {
            if (Wizard.Data.ArenaData.ColosseumData.isJoin)
            {
                isReady = true;
            }
        }
        else if (Wizard.Data.ArenaData.ColosseumData.isJoin && Wizard.Data.ArenaData.ColosseumData.IsDeckEntry)
        {
            isReady = true;
        }
        if (isReady)
        {
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Colosseum, null, null);
        }
        else
        {
            MyPageMenu.Instance.GoToColosseum(false);
            MyPageMenu.Instance.ChangeMenu(3, true);
        }
    }

    /// <summary>
    /// Clears _isClickStart, which BannerOnPress sets. The record's Status is passed as an integer
    /// to DeckIntroduction with the Max format.
    /// </summary>
    private void OnClickDeckIntroduction(int no)
    {
        if (this.isFirsTips())
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        this._isClickStart = false;
        // int.Parse throws on a non-numeric Status, so a "deck_intro" banner needs a numeric
        // Status.
        int status = int.Parse(this._bannerList[no].Status);
        DeckIntroduction.Create(this._deckIntroductionPrefab, MyPageMenu.Instance.HomeMenu.ContentsRoot, status, Format.Max, false);
    }

    private void OnClickIncentiveCampaign(int no)
    {
        if (this.isFirsTips())
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.LotteryPage, null, null);
    }

    /// <summary>
    /// Resolves each name in the record's ImagePaths to an asset path and loads the whole group
    /// asynchronously. Only when loading finishes does it build an OK dialog holding a BannerDialog
    /// filled with those textures. The group is released from the dialog's OnClose, so the textures
    /// stay loaded until the dialog closes.
    /// </summary>
    private void OnClickDialogInfo(int no)
    {
        if (this.isFirsTips())
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        this._isClickStart = false;
        List<string> listBannerName = this._bannerList[no].ImagePaths;
        List<string> listImagePaths = new List<string>();
        for (int i = 0; i < listBannerName.Count; i++)
        {
            listImagePaths.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(listBannerName[i], ResourcesManager.AssetLoadPathType.UiDownLoadInfo, false));
        }
        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(listImagePaths, delegate
        {
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            dialogBase.SetSize(DialogBase.Size.M);
            dialogBase.SetTitleLabel(Wizard.Data.SystemText.Get("Common_0036"));
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialogBase.SetPanelDepth(0);
            dialogBase.OnClose += delegate()
            {
                Cute.Toolbox.ResourcesManager.RemoveAssetGroup(listImagePaths);
            };
            BannerDialog bannerDialog = UnityEngine.Object.Instantiate<BannerDialog>(this._prefabDialogMypageBanner);
            dialogBase.SetObj(bannerDialog.gameObject);
            List<Texture> textures = new List<Texture>();
            for (int j = 0; j < listBannerName.Count; j++)
            {
                // Textures are fetched in the same order as ImagePaths, so textures[j] matches
                // listBannerName[j]. The "as" cast turns a non-Texture result into null rather
                // than throwing.
                Texture texture = Cute.Toolbox.ResourcesManager.LoadObject(Cute.Toolbox.ResourcesManager.GetAssetTypePath(listBannerName[j], ResourcesManager.AssetLoadPathType.UiDownLoadInfo, true), true, false) as Texture;
                textures.Add(texture);
            }
            bannerDialog.Init(textures, null, null);
        }, true);
    }

    /// <summary>
    /// Treats the record's Status as a vote id, requests that vote's data, and builds the dialog
    /// inside the response callback. If VoteInfo says the player has not voted, it clones a
    /// post-list prefab into the dialog with one button per vote target. A button leads to
    /// OnSelectPost, which on response closes this dialog and shows a confirmation. If the player
    /// has already voted, the dialog shows after_content_text formatted with vote_name.
    /// </summary>
    private void OnClickDialog(int no)
    {
        if (this.isFirsTips())
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        this._isClickStart = false;
        VoteDataTask voteDataTask = new VoteDataTask();
        // voteId is captured by the response callback and by every target button below, so all of
        // them send the same vote id.
        int voteId = int.Parse(this._bannerList[no].Status);
        voteDataTask.SetParameter(voteId);
        base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(voteDataTask, delegate(NetworkTask.ResultCode r)
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Wizard.Data.VoteInfo.title_text);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            dialog.SetFadeButtonEnabled(true);
            if (!Wizard.Data.VoteInfo.is_vote)
            {
                GameMgr.GetIns().GetPrefabMgr().Load("UI/layoutParts/Dialog/DialogWinnerPost");
                GameObject go = GameMgr.GetIns().GetPrefabMgr().Get("UI/layoutParts/Dialog/DialogWinnerPost");
                // The button template is read from the prefab asset before it is cloned, so
                // buttons are instantiated from the asset's template rather than from the clone.
                GameObject postButtonTemplate = go.GetComponent<NguiObjs>().objs[1];
                // Runs after a vote response: it closes the list dialog and opens a small OK
                // dialog with the post-vote message.
                Action OnFinishPost = delegate()
                {
                    dialog.Close();
                    DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
                    dialogBase.SetSize(DialogBase.Size.S);
                    dialogBase.SetPanelDepth(0);
                    dialogBase.SetTitleLabel(Wizard.Data.VoteInfo.title_text);
                    dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                    dialogBase.SetFadeButtonEnabled(true);
                    dialogBase.SetText(Wizard.Data.SystemText.Get("Dia_Vote_002"), false);
                };
                // go is reassigned to the clone under the dialog; the label and scroll root below
                // come from the clone.
                go = NGUITools.AddChild(dialog.gameObject, go);
                NguiObjs postObjs = go.GetComponent<NguiObjs>();
                GameObject scrollRoot = postObjs.objs[0];
                postObjs.labels[0].text = Wizard.Data.VoteInfo.before_content_text;
                // Each button is named after its target key so OnSelectPost can parse the key back
                // from the name; for example, key 12 gives a button named "12".
                foreach (KeyValuePair<int, string> voteTarget in Wizard.Data.VoteInfo.vote_target_list)
                {
                    GameObject postButton = UnityEngine.Object.Instantiate<GameObject>(postButtonTemplate);
                    NguiObjs buttonObjs = postButton.GetComponent<NguiObjs>();
                    // Assigning transform.parent keeps the world transform, so the local scale is
                    // then copied from the template.
                    postButton.transform.parent = scrollRoot.transform;
                    postButton.transform.localScale = postButtonTemplate.transform.localScale;
                    postButton.name = voteTarget.Key.ToString();
                    buttonObjs.labels[0].text = voteTarget.Value;
                    postButton.gameObject.SetActive(true);
                    // postButton is declared inside the loop body, so each handler captures its
                    // own button.
                    buttonObjs.buttons[0].onClick.Add(new EventDelegate(delegate()
                    {
                        this.OnSelectPost(voteId, postButton, OnFinishPost);
                    }));
                }
                // Resets the list to its start after all buttons are added, so the scroll view
                // works from the filled content.
                scrollRoot.GetComponent<UIScrollView>().ResetPosition();
            }
            else
            {
                dialog.SetText(string.Format(Wizard.Data.VoteInfo.after_content_text, Wizard.Data.VoteInfo.vote_name), false);
            }
        }, null, null, true, false, true, true));
    }

    /// <summary>
    /// Opens an XL dialog with an OK button. For the matching Status, pressing OK requests
    /// translate data; once the response arrives, the rebind view is shown only if the translate
    /// manager reports isTranslate.
    /// </summary>
    private void OnClickDialogText(int no)
    {
        if (this.isFirsTips())
        {
            return;
        }
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        this._isClickStart = false;
        Wizard.SystemText systemText = Wizard.Data.SystemText;
        DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
        dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialogBase.SetSize(DialogBase.Size.XL);
        // Only Status "zenvalor" fills in the title, text and OK action. Any other Status shows an
        // empty XL dialog.
        if (this._bannerList[no].Status == "zenvalor")
        {
            dialogBase.SetTitleLabel(systemText.Get("Account_0111"));
            dialogBase.SetText(systemText.Get("Account_0112"), false);
            dialogBase.onPushButton1 = delegate()
            {
                GetDataTranslateTask translateTask = new GetDataTranslateTask();
                base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(translateTask, delegate(NetworkTask.ResultCode a)
                {
                    NtDataTranslateManager translateManager = NtDataTranslateManager.GetInstance();
                    if (translateManager.isTranslate)
                    {
                        translateManager.ShowRebind();
                    }
                }, null, null, true, false, true, true));
            };
        }
    }

    /// <summary>
    /// Parses the target key from the button name set in OnClickDialog and looks up its display
    /// name in vote_target_list. A name that is not an integer, or a key that is missing, throws.
    /// Pressing OK sends the vote and target ids. The response callback ignores the result code and
    /// invokes callback.
    /// </summary>
    private void OnSelectPost(int voteId, GameObject cardObject, Action callback)
    {
        int voteTargetId = int.Parse(cardObject.name);
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
        dialog.SetSize(DialogBase.Size.S);
        dialog.SetTitleLabel(Wizard.Data.VoteInfo.title_text);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.SetFadeButtonEnabled(true);
        dialog.SetPanelDepth(2000);
        dialog.SetText(string.Format(Wizard.Data.SystemText.Get("Dia_Vote_001"), Wizard.Data.VoteInfo.vote_target_list[voteTargetId]), false);
        dialog.onPushButton1 = delegate()
        {
            VoteTask voteTask = new VoteTask();
            voteTask.SetParameter(voteId, voteTargetId);
            base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(voteTask, delegate(NetworkTask.ResultCode r)
            {
                EventExtension.Call(callback);
            }, null, null, true, false, true, true));
        };
    }

    /// <summary>
    /// Requests colosseum entry info; ColosseumEntryInfoConnectSuccess chooses the destination once
    /// the response arrives.
    /// </summary>
    private void OpenColosseumRound()
    {
        ColosseumEntryInfoTask colosseumEntryInfoTask = new ColosseumEntryInfoTask();
        base.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(colosseumEntryInfoTask, new Action<NetworkTask.ResultCode>(this.ColosseumEntryInfoConnectSuccess), null, null, true, false, true, true));
    }

    /// <summary>
    /// Sets go's onClick for the action named by click, using the record at wrapIndex (captured as
    /// _tempIndex). Branches are tested in order: "url_website" and "gm_url" are matched before
    /// transition data, and transition data before every other name. Each match replaces any
    /// earlier onClick; an unrecognised click leaves go's onClick as it was. JumpHandleCallBack
    /// runs afterwards for every click value, recognised or not.
    /// </summary>
    protected virtual void JumpHandle(GameObject go, string click, int wrapIndex)
    {
        int _tempIndex = wrapIndex;
        // Status is passed to the web view as the page to open; this branch plays no button sound.
        if (click == "url_website")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameObject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(this._bannerList[_tempIndex].Status, string.Empty, null, null, 0, null);
            };
        }
        else if (click == "gm_url")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameObject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                string status = this._bannerList[_tempIndex].Status;
                // A null or empty Status opens the default page; otherwise Status is passed as the
                // page argument.
                if (string.IsNullOrEmpty(status))
                {
                    GMSDK.instance.OpenGMPage(false);
                    return;
                }
                GMSDK.instance.OpenGMPage(status, false);
            };
        }
        else if (SceneTransition.TransitionData.HasTransitionData(click))
        {
            // The transition is built once at binding time and reused for every click. Its Status
            // is set only when the record's Status parses as an integer; a non-numeric value
            // leaves it unset instead of throwing.
            SceneTransition.TransitionData transition = new SceneTransition.TransitionData(click);
            int value;
            if (int.TryParse(this._bannerList[_tempIndex].Status, out value))
            {
                transition.Status = new int?(value);
            }
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                SceneTransition.ChangeScene(transition, null);
            };
        }
        else if (click == "nt_scene")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                int uniqueId;
                // Here a non-numeric Status makes the click do nothing, and this branch plays no
                // button sound.
                if (int.TryParse(this._bannerList[_tempIndex].Status, out uniqueId))
                {
                    JumpTipsParams tipsParam = new JumpTipsParams();
                    JumpMgr.GetInstance().Jump(uniqueId, tipsParam);
                }
            };
        }
        else if (click == "ntshare_event")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameObject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                NtShareEventPage.ShowShareEventPage();
            };
        }
        else if (click == "announce")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().WebViewHelper.OpenAnnounceWebView(this._bannerList[_tempIndex].Status);
            };
        }
        else if (click == "crystal")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                BuyCrystal.CreateBuyCrystal(false, this._bannerList[_tempIndex].Status, false, null, null, false);
            };
        }
        else if (click == "colosseum")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                this.OpenColosseumRound();
            };
        }
        else if (click == "dialog_info")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                this.OnClickDialogInfo(_tempIndex);
            };
        }
        else if (click == "dialog")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                this.OnClickDialog(_tempIndex);
            };
        }
        else if (click == "dialog_text")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                this.OnClickDialogText(_tempIndex);
            };
        }
        else if (click == "deck_intro_tutorial")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                if (this.hideSimpleCardDetailFun != null)
                {
                    this.hideSimpleCardDetailFun();
                }
                // Opens the deck introduction with fixed values (0, Rotation, true) rather than
                // the record's Status.
                DeckIntroduction.Create(this._deckIntroductionPrefab, MyPageMenu.Instance.HomeMenu.ContentsRoot, 0, Format.Rotation, true);
            };
        }
        else if (click == "deck_intro")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                // This runs before OnClickDeckIntroduction's isFirsTips check, so the card detail
                // is hidden even when the click is then ignored.
                if (this.hideSimpleCardDetailFun != null)
                {
                    this.hideSimpleCardDetailFun();
                }
                this.OnClickDeckIntroduction(_tempIndex);
            };
        }
        else if (click == "lottery")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                this.OnClickIncentiveCampaign(_tempIndex);
            };
        }
        else if (click == "webview")
        {
            // This branch has no isFirsTips check and opens the record's Status directly in the
            // web view.
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                string status = this._bannerList[_tempIndex].Status;
                UIManager.GetInstance().WebViewHelper.OpenWebViewDirectly(status, false);
            };
        }
        else if (click == "nt_cheer_activity")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtActivityPanel, null, null);
            };
        }
        else if (click == "nt_offlinefast_watch")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionWatch, null, null);
            };
        }
        else if (click == "nt_newer_guide")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                // Each click creates a new XL dialog at panel depth 2000 and adds a fresh copy of
                // ntNewerGuidePrefab to it.
                DialogBase guideDialog = UIManager.GetInstance().CreateDialogClose(false);
                guideDialog.SetButtonLayout(DialogBase.ButtonLayout.LINE_ONLY);
                guideDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Nt_tutorial_001"));
                guideDialog.SetSize(DialogBase.Size.XL);
                guideDialog.SetPanelDepth(2000);
                NGUITools.AddChild(guideDialog.gameObject, this.ntNewerGuidePrefab);
            };
        }
        else if (click == "nt_consume")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                // Opens the crystal purchase view. The callback switches to the consume tab only
                // when consumeRewardTask already holds consume info.
                UIManager.GetInstance().CreateCystalBuy(true, delegate()
                {
                    if (NtShopCrystalBuy.GetInstance().consumeRewardTask.consumeInfo != null)
                    {
                        NtShopCrystalBuy.GetInstance().onClickSwitchTab(NtShopCrystalBuy.GetInstance().BtnConsume);
                    }
                });
            };
        }
        else if (click == "battlepass")
        {
            UIEventListener.Get(go).onClick = delegate(GameObject gameobject)
            {
                if (this.isFirsTips())
                {
                    return;
                }
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.BattlePass, null, null);
            };
        }
        if (this.JumpHandleCallBack != null)
        {
            this.JumpHandleCallBack(go, click, wrapIndex);
        }
    }

    private void Start()
    {
    }

    /// <summary>
    /// Copies the list, though not the records, so later changes to the caller's list do not affect
    /// this one. It then rebuilds the items.
    /// </summary>
    public void SetBannerData(List<NtBannerList.BannerInfo> bnlist)
    {
        this._bannerList = new List<NtBannerList.BannerInfo>(bnlist);
        base.StartCoroutine(this.LoadUI());
    }

    /// <summary>
    /// Waits for CreateBannerImage to finish, including its end-of-frame wait, then resets the
    /// scroll view so it starts from the new content.
    /// </summary>
    private IEnumerator LoadUI()
    {
        yield return base.StartCoroutine(this.CreateBannerImage());
        this.ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
        yield break;
    }

    /// <summary>
    /// Polls the texture helper once per frame using the short image name, as in CreateBannerImage,
    /// and assigns the texture once it appears. With no limit, it keeps polling until the texture
    /// appears or this component's GameObject is destroyed or deactivated.
    /// </summary>
    private IEnumerator RefreshImg(UITexture textureComponent, int no)
    {
        string fullName = this._bannerList[no].ImageName;
        string name = fullName.Substring(fullName.LastIndexOf("/") + 1);
        Texture2D texture = NtBannerTextureHelper.instance.GetImage(name);
        while (texture == null)
        {
            yield return null;
            texture = NtBannerTextureHelper.instance.GetImage(name);
        }
        textureComponent.mainTexture = texture;
        yield break;
    }

    /// <summary>
    /// Returns without changes when wrapIndex is past the list. Otherwise it names the item by
    /// index, activates it, and starts RefreshImg for its UITexture. It then hooks BannerOnPress,
    /// runs OnInitializeItemCallBack, and binds the click through JumpHandle. The callback
    /// therefore runs before the click binding. realIndex is passed only to the callback.
    /// </summary>
    protected virtual void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (this._bannerList.Count <= wrapIndex)
        {
            return;
        }
        int index = wrapIndex;
        go.name = index.ToString();
        go.SetActive(true);
        int dataIndex = index;
        UITexture bannerTexture = go.GetComponent<UITexture>();
        if (index < this._bannerList.Count)
        {
            base.StartCoroutine(this.RefreshImg(bannerTexture, dataIndex));
        }
        UIEventListener.Get(go).onPress = new UIEventListener.BoolDelegate(this.BannerOnPress);
        if (this.OnInitializeItemCallBack != null)
        {
            this.OnInitializeItemCallBack(go, dataIndex, realIndex);
        }
        string click = this._bannerList[dataIndex].Click;
        this.JumpHandle(go, click, dataIndex);
    }

    /// <summary>
    /// Items without a TweenScale are skipped. Otherwise it plays the scale forward, waits frame by
    /// frame while the primary mouse button is held, then plays it in reverse.
    /// </summary>
    private IEnumerator BannerPressAnimation(GameObject inTweenObject)
    {
        TweenScale tweenScale = inTweenObject.GetComponent<TweenScale>();
        if (!tweenScale)
        {
            yield break;
        }
        tweenScale.enabled = true;
        tweenScale.PlayForward();
        while (Input.GetMouseButton(0))
        {
            yield return null;
        }
        tweenScale.PlayReverse();
        yield break;
    }

    public void ShowBar(bool isShow)
    {
        this.ScrollBarObject.SetActive(isShow);
    }

    /// <summary>
    /// Reacts only to a press that arrives in the same frame the primary button went down. Release
    /// events need no handling here, because BannerPressAnimation watches the button itself.
    /// </summary>
    protected void BannerOnPress(GameObject inObject, bool inState)
    {
        if (inState && Input.GetMouseButtonDown(0))
        {
            this._isClickStart = true;
            base.StartCoroutine(this.BannerPressAnimation(inObject));
        }
    }

    /// <summary>
    /// Releases the asset group named in _loadAssetList; a null or empty list is skipped.
    /// </summary>
    private void OnDestroy()
    {
        this._isClickStart = false;
        if (this._loadAssetList != null && this._loadAssetList.Count != 0)
        {
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(this._loadAssetList);
        }
    }

    /// <summary>
    /// Shown or hidden through ShowBar.
    /// </summary>
    [SerializeField]
    protected GameObject ScrollBarObject;

    [SerializeField]
    protected GameObject ScrollViewObject;

    /// <summary>
    /// Hidden by CreateBannerImage when all items fit in the panel.
    /// </summary>
    [SerializeField]
    protected GameObject ScrollAreaObject;

    /// <summary>
    /// Parent of the banner items; its cellHeight drives the fit check in CreateBannerImage.
    /// </summary>
    [SerializeField]
    protected UIGrid GridContents;

    [SerializeField]
    protected BannerDialog _prefabDialogMypageBanner;

    [SerializeField]
    private GameObject _deckIntroductionPrefab;

    [SerializeField]
    private GameObject ntNewerGuidePrefab;

    /// <summary>
    /// Optional; invoked, if set, before either deck-introduction branch opens its view.
    /// </summary>
    public Action hideSimpleCardDetailFun;

    /// <summary>
    /// Set by BannerOnPress on a press; cleared by the dialog and deck handlers and by OnDestroy.
    /// </summary>
    protected bool _isClickStart;

    /// <summary>
    /// Optional; invoked at the end of JumpHandle with the item, its click string and its index.
    /// </summary>
    public Action<GameObject, string, int> JumpHandleCallBack;

    /// <summary>
    /// Optional; invoked by _OnInitializeItem with the item, its data index and realIndex, before
    /// the click is bound.
    /// </summary>
    public Action<GameObject, int, int> OnInitializeItemCallBack;

    protected List<string> _loadAssetList;

    /// <summary>
    /// This component's own copy of the records. An item's name is its index into this list.
    /// </summary>
    protected List<NtBannerList.BannerInfo> _bannerList;

    [SerializeField]
    protected GameObject _bannerImagePrefab;

    /// <summary>
    /// One banner record: ImageName picks the image, Click picks the action in JumpHandle, and
    /// Status is that action's argument. Equality and hashing use only ImageName, Click and Status,
    /// combined by XOR for the hash, so records that differ only in ImagePaths, ImageUrl or
    /// WebSiteUrl count as equal.
    /// </summary>
    public class BannerInfo
    {
        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals a
        /// plain BannerInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || base.GetType() != obj.GetType())
            {
                return false;
            }
            NtBannerList.BannerInfo bannerInfo = obj as NtBannerList.BannerInfo;
            return this.ImageName == bannerInfo.ImageName && this.Click == bannerInfo.Click && this.Status == bannerInfo.Status;
        }

        public override int GetHashCode()
        {
            return this.ImageName.GetHashCode() ^ this.Click.GetHashCode() ^ this.Status.GetHashCode();
        }

        public string ImageName;

        public string Click;

        public string Status;

        public List<string> ImagePaths;

        public string ImageUrl;

        public string WebSiteUrl;
    }
}
