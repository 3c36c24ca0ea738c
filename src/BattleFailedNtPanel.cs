/*
 * Drives an NGUI panel shown after a lost battle that lists suggested actions as clickable items
 * and slides in and out with iTween animations. ShowPanel and HidePanel start the Co_Show and
 * Co_Hide coroutines, which set isAnimating so that further toggles are ignored until the current
 * animation ends. While the panel is shown, a separate full-screen back view is placed just behind
 * it to catch clicks outside the panel and close it. Start must run before any show or hide,
 * because the animations read resting positions that Start stores.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

public class BattleFailedNtPanel : MonoBehaviour {
	[HideInInspector]
	public GameObject backView;
	[SerializeField]
	private GameObject backViewOriginal;
	[SerializeField]
	private GameObject ShowHideBtn;
    [SerializeField]
    private GameObject Bg;
    [SerializeField]
    private GameObject Items;
    [SerializeField]
    private UILabel BgTitleLabel;

    [HideInInspector]
    public bool isAnimating;
	[HideInInspector]
	public bool isShow;

    [SerializeField]
    private GameObject[] ItemsObjArr;
	[SerializeField]
	private UILabel[] ItemsLblArr;
    [SerializeField]
    private GameObject CloseButton;

    private UIEventListener.VoidDelegate onClickLeft;
    private UIEventListener.VoidDelegate onClickRight;

    /// <summary>
    /// Resting transforms captured in Start under the keys "Bg" and "ShowHideBtn". The show and
    /// hide coroutines compute their tween targets from these, so a missing key throws.
    /// </summary>
    private IDictionary<string, Vector3> DefaultPosDict = new Dictionary<string, Vector3>();
    private IDictionary<string, Vector3> DefaultScaleDict = new Dictionary<string, Vector3>();

    void Start () {
        ShowHideBtn.SetActive(false);
        // Bg's y is forced to 35 before being stored, so Co_Show slides it from 35 down to 35 - 52
        // = -17.
        Bg.transform.localPosition = new Vector3(Bg.transform.localPosition.x, 35f, Bg.transform.localPosition.z);
        DefaultPosDict["Bg"] = Bg.transform.localPosition;
        DefaultPosDict["ShowHideBtn"] = ShowHideBtn.transform.localPosition;
        DefaultScaleDict["ShowHideBtn"] = ShowHideBtn.transform.localScale;

        UIEventListener.Get(ShowHideBtn).onClick = OnShowHideBtnClick;
        UIEventListener.Get(CloseButton).onClick = OnCloseBtnClick;
    }

	/// <summary>
	/// Called by the back view's button. The cancel sound plays only when no animation is running,
	/// the same condition under which HidePanel actually acts.
	/// </summary>
	private void OnClickBgBtn()
	{
        if (!isAnimating)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
        }
        HidePanel();
    }
    
    /// <summary>
    /// Fills the item slots from the current battle-fail content. Slot i is shown only if i is
    /// within contentIds and its jump item is found. For example, with 4 slots and 2 ids, slots 2
    /// and 3 are hidden and their click handlers are cleared.
    /// </summary>
    private void setItems()
	{
        
        var item = BattleFailedNtManager.GetInstance().getBattleFailContent();
        for (int i = 0; i < ItemsObjArr.Length; i++)
        {
            if (i < item.contentIds.Count)
            {
                ItemsObjArr[i].SetActive(true);
                var itemdata = BattleFailedNtManager.GetInstance().getBattleJumpItem(item.contentIds[i]);
                if (itemdata != null)
                {
                    ItemsLblArr[i].text = SystemText.Get(itemdata.text_id);
                    // itemdata is declared inside the loop, so each lambda captures its own slot's
                    // data rather than the last one.
                    UIEventListener.Get(ItemsObjArr[i]).onClick = (go) =>
                    {
                        //入れ替え演出表示
                        if (itemdata.JumpId == 20001)
                        {
                            // JumpId 20001 does not page-jump. It hides the panel and calls the
                            // left callback registered through SetArrowClick, passing null as the
                            // GameObject.
                            HidePanel();
                            if (onClickLeft != null)
                            {
                                onClickLeft(null);
                            }

                        }
                        else
                        {
                            //特定ページ誘導
                            System.Action<Zenvalor.JumpTipsParams> jump = Zenvalor.JumpMgr.GetInstance().Get(itemdata.JumpId);

                            // If no handler is registered for the id, the click does nothing.
                            if (jump != null)
                            {
                                Zenvalor.JumpTipsParams jumpinfo = new Zenvalor.JumpTipsParams();
                                jumpinfo.url = itemdata.url;
                                jumpinfo.paramlist = new object[2];
                                jumpinfo.paramlist[0] = true;
                                // The second parameter is "_msg=" followed by the player class id,
                                // the Rotation rank and the Unlimited rank, joined by hyphens.
                                jumpinfo.paramlist[1] = "_msg=" + GameMgr.GetIns().GetDataMgr().GetPlayerClassId() + "-" + PlayerStaticData.UserRank(Format.Rotation) + "-" + PlayerStaticData.UserRank(Format.Unlimited);
                                jump(jumpinfo);
                            }
                        }
                    };
                }
                else {
                    // The slot is hidden when its content id has no jump item.
                    ItemsObjArr[i].SetActive(false);
                }
            }
            else
            {
                ItemsObjArr[i].SetActive(false);
                UIEventListener.Get(ItemsObjArr[i]).onClick = null;
            }
        }
    }

    /// <summary>
    /// The back view is instantiated only once and is reactivated on later shows. It is parented
    /// under UIManager, not this panel, which is why OnDestroy destroys it explicitly.
    /// </summary>
    private void createBackView()
    {
        if (backView == null)
        {
            backView = Instantiate(backViewOriginal);
            backView.transform.parent = UIManager.GetInstance().transform;
            backView.transform.localPosition = new Vector3(0f, 0f, 0f);
            backView.transform.localScale = new Vector3(1f, 1f, 1f);

            backView.layer = this.gameObject.layer;
            // The first sprite is made almost fully transparent, so the screen behind stays
            // visible.
            backView.GetComponent<NguiObjs>().sprites[0].alpha = 0.01f;
            var my_panel = GetComponent<UIPanel>();
            // One depth below this panel, so it sits behind the panel's own widgets while still
            // covering everything under them.
            backView.GetComponent<UIPanel>().depth = my_panel.depth - 1;

            if (backView != null)
            {
                // The added button keeps its default colour on hover and press, so clicking
                // outside the panel shows no tint.
                UIButton ui_button = NGUITools.AddMissingComponent<UIButton>(backView.GetComponentInChildren<UISprite>().gameObject);
                ui_button.dragHighlight = false;
                ui_button.hover = ui_button.defaultColor;
                ui_button.pressed = ui_button.defaultColor;
                ui_button.onClick.Add(new EventDelegate(() => OnClickBgBtn()));
            }

        }
        else
        {
            backView.SetActive(true);
        }
    }

    private void hideBackView()
    {
        backView.SetActive(false);
    }

    /// <summary>
    /// Toggles the panel based on isShow. The sound follows the same isAnimating gate as ShowPanel
    /// and HidePanel.
    /// </summary>
    private void OnShowHideBtnClick(GameObject go)
	{
        if (!isAnimating)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
        }
        if (!isShow)
            ShowPanel();
        else
            HidePanel();
    }

    private void OnCloseBtnClick(GameObject go)
    {
        HidePanel();
    }

    /// <summary>
    /// Timeline: from 0 to 0.3 s the Bg fades in, and it moves with a 0.1 s delay that lasts until
    /// 0.4 s. At 0.3 s the title fades in over 0.2 s while the button fades and slides in over 0.4
    /// s. At 0.6 s the items fade in over 0.4 s, and at 1.0 s toggling is allowed again.
    /// </summary>
    private IEnumerator Co_Show()
    {
        isAnimating = true;
        createBackView();
        ShowHideBtn.SetActive(true);
        setSpriteWidgetAlpha(ShowHideBtn, 0f);
        setSpriteWidgetAlpha(Bg, 0f);
        setSpriteWidgetAlpha(Items, 0f);
        BgTitleLabel.alpha = 0f;
        Bg.transform.localPosition = DefaultPosDict["Bg"];
        // The button starts 215 units left of its resting position and slides back to it.
        ShowHideBtn.transform.localPosition = DefaultPosDict["ShowHideBtn"] - Vector3.right * 215f;
        ShowHideBtn.transform.localScale = DefaultScaleDict["ShowHideBtn"];
        
        iTween.MoveTo(Bg, iTween.Hash("position", DefaultPosDict["Bg"] - Vector3.up * 52f, "time", 0.3f, "delay", 0.1f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.3f, "onupdate", "OnUpdateBgAlphaValue", "easetype", iTween.EaseType.easeOutExpo));
        
        yield return new WaitForSeconds(0.3f);
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.2f, "onupdate", "OnUpdateBgTitleLabelAlphaValue", "easetype", iTween.EaseType.easeOutExpo));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "OnUpdateShowHideBtnAlphaValue", "easetype", iTween.EaseType.easeOutExpo));
        
        iTween.MoveTo(ShowHideBtn, iTween.Hash("position", DefaultPosDict["ShowHideBtn"], "time", 0.4f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

        yield return new WaitForSeconds(0.3f);

        iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.4f, "onupdate", "OnUpdateShowItemsAlphaValue", "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(0.4f);

        isAnimating = false;
        backView.SetActive(true);
    }
    /// <summary>
    /// Timeline: the back view is hidden immediately and the Bg fades out over 0.8 s. At 0.2 s the
    /// button shrinks to 0.6 scale and moves by (-72, 74) from its rest position. At 0.8 s toggling
    /// is allowed again.
    /// </summary>
    private IEnumerator Co_Hide()
    {
        hideBackView();
        backView.SetActive(false);
        isAnimating = true;

        setSpriteWidgetAlpha(Bg, 1f);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.8f, "onupdate", "OnUpdateBgAlphaValue", "easetype", iTween.EaseType.easeOutExpo));

        yield return new WaitForSeconds(0.2f);

        iTween.ScaleTo(ShowHideBtn, iTween.Hash("scale", new Vector3(0.6f, 0.6f, 1f), "time", 0.4f, "easetype", iTween.EaseType.easeOutExpo));
        iTween.MoveTo(ShowHideBtn, iTween.Hash("position", DefaultPosDict["ShowHideBtn"] + new Vector3(-72f, 74f, 0f), "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));

        yield return new WaitForSeconds(0.6f);

        isAnimating = false;
    }

    /// <summary>
    /// These update methods are invoked by name through iTween's "onupdate" string on this
    /// GameObject, so renaming them silently stops the fades.
    /// </summary>
    private void OnUpdateBgAlphaValue(float val)
    {
        Bg.GetComponent<UISprite>().alpha = val;
    }

    private void OnUpdateShowHideBtnAlphaValue(float val)
    {
        ShowHideBtn.GetComponent<UIWidget>().alpha = val;
    }

    private void OnUpdateShowItemsAlphaValue(float val)
    {
        Items.GetComponent<UIWidget>().alpha = val;
    }

    private void OnUpdateBgTitleLabelAlphaValue(float val)
    {
        BgTitleLabel.alpha = val;
    }

    /// <summary>
    /// Sets a UISprite's alpha if the object has one. Otherwise it falls back to the object's
    /// UIWidget.
    /// </summary>
    private void setSpriteWidgetAlpha(GameObject obj, float val)
    {
        var sprite = obj.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.alpha = val;
        }
        else
        {
            obj.GetComponent<UIWidget>().alpha = val;
        }
    }

    /// <summary>
    /// With isNeedUpdate the items are rebuilt even when the show itself is ignored because an
    /// animation is running.
    /// </summary>
    public void ShowPanel(bool isNeedUpdate = false)
    {
        if (isNeedUpdate) setItems();
        if (!isAnimating)
        {
            isShow = true;
            StartCoroutine(Co_Show());
        }
    }

    /// <summary>
    /// Stores the callbacks. Only the left one is invoked here, from the JumpId 20001 item.
    /// </summary>
    public void SetArrowClick(UIEventListener.VoidDelegate leftClick, UIEventListener.VoidDelegate rightClick)
    {
        onClickLeft = leftClick;
        onClickRight = rightClick;
    }

    /// <summary>
    /// isShow changes only when the hide actually starts, so a call made during an animation leaves
    /// the state unchanged.
    /// </summary>
    public void HidePanel()
    {
        if (!isAnimating)
        {
            isShow = false;
            StartCoroutine(Co_Hide());
        }
    }

    /// <summary>
    /// The back view lives under UIManager, so it would outlive this panel unless destroyed here.
    /// </summary>
    void OnDestroy()
    {
        Destroy(backView);
        onClickLeft = null;
    }
}
