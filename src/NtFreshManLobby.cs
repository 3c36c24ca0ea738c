/*
 * Lets the player pick between a new-player and an old-player path through two card buttons, and
 * tracks that choice and four related tutorial switches. NtFreshmanDialog loads its card textures
 * and saves card positions in Awake, then restores them and plays the appear animation in Start.
 * On a confirmed pick it writes all four switches through NtFreshManTutorial.ToggleFreshman,
 * records the choice in a static per-viewer flag and in save data, reports it to the tutorial
 * manager, and destroys itself. The static UpdateFreshManServerState applies the same kind of
 * choice from a server response, and NtFreshmanPartical keeps child particle renderers drawn just
 * above an NGUI widget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using LitJson;
using Tutorial;
using Zenvalor;

public class NtFreshmanDialog : MonoBehaviour
{
    [SerializeField]
    private UIButton m_btnOld;
	[SerializeField]
	private UIButton m_btnNew;

	[SerializeField]
	private GameObject[] m_CardList;
	[SerializeField]
	private MyPageCardPanelAnimation m_cardAnimation;

    [SerializeField] 
    private UIButton m_btnTips;

	/// <summary>
	/// Makes sure the card list is handed to the animation only once, even if InitAni runs again.
	/// </summary>
	private bool cardAnimationInitialized = false;

	[SerializeField] 
	private UITexture[] m_TexList;

    public System.Action m_OnCloseCallBack;

	/// <summary>
	/// Entry i is loaded into m_TexList[i], so m_TexList must not be longer than this array; the
	/// last two names are the same, so those two textures get the same image.
	/// </summary>
	private string[] loadTexList = 
	{
		"nt_menu_battle_newplayer",
		"nt_menu_battle_oldplayer",
		"nt_panel_playerselection_01",
		"nt_panel_playerselection_01"
	};

	private Dictionary<int, Vector3> _defaultPosition = new Dictionary<int, Vector3>();

    /// <summary>
    /// Filled in Awake; RestoreCardPanelPosition indexes it by card, so it must exist before Start
    /// runs.
    /// </summary>
    private Vector3[] _cardObjectDefaultPosition;


    void Start()
    {
		// Positions are reset and leftover fade tweens removed before the appear animation, so it
		// starts from the saved layout.
		RestoreCardPanelPosition();
		StartCardPanelAppearAnimation();
        EventDelegate.Set(m_btnTips.onClick, OnClickTips);
    }

	void OnEnable()
	{
	    // The banner is hidden whenever the dialog becomes active; it can be shown again only
	    // after a choice is confirmed, through CheckToShowBanner.
	    OnShowBanner(false);
	}

	void OnShowBanner(bool isShow)
	{
	    if (MyPageBanner.instance != null)
	    {
	        if (isShow)
	        {
	            MyPageBanner.instance.Show(false);
	        }
	        else
	        {
	            MyPageBanner.instance.Hide(false);
	        }
	    }
	}

    void CheckToShowBanner()
    {
        // Shows the banner only while the My Page first-time tip is not open.
        if (!Wizard.FirstTips.IsFirstTipsOpen(Wizard.FirstTips.TipsType.MyPage))
        {
            OnShowBanner(true);
        }
    }

	void OnClickTips()
	{
		Wizard.SystemText textData = Wizard.Data.SystemText;
		DialogBase dialog = UIManager.GetInstance().CreateConfirmationDialog(textData.Get("Nt_FreshMan_120"), "");
		int depth = ZenvalorDpethMgr.GetInstance().GetDialogCorrectDetph();
		dialog.SetTitleLabel(textData.Get("Nt_FreshMan_121"));
		dialog.SetTextAlignment(NGUIText.Alignment.Left);
		dialog.SetPanelDepth(depth + 2);
	}


    void Awake()
    {
		// Awake runs before Start, so the positions saved by InitAni are ready when Start restores
		// them; StartLoadTexture starts the texture load on its first step before yielding.
		StartCoroutine(StartLoadTexture());
		InitAni();
		AddEvent();
    }

	/// <summary>
	/// Returns true when the new-hand feature flag is off or a choice is already recorded in memory
	/// for this viewer; false only when the feature is on and no choice is recorded.
	/// </summary>
	public static bool IsHasOpenNtFreshmanDialog() {
		if (!OpenFlagMgr.IsEnabled(OpenFlagType.NEW_HAND_FLAG))	{ // 不开新手
			return true;
		} else if (CheckIsHasChoose()) {
			return true;
		} else {
		    return false;
		}
	}
	/// <summary>
	/// A missing new_or_old key changes nothing; empty or "0" records no choice; "1" records a
	/// choice with the toggle pref true; "2" records one with it false; any other value is ignored.
	/// "1" and "2" match the 1 and 2 that OnClick reports for new and old.
	/// </summary>
	public static void UpdateFreshManServerState(JsonData ResponseData)
    {
		if (ResponseData.Keys.Contains("new_or_old")) {	
			string value = ResponseData["new_or_old"].ToString();
			if ((value == null) || (value.Length == 0)) {
				value = "0";
			}			
			if (value.Equals("0")) {
				SetNtFreshmanDialogOpen(0);
			} else if (value.Equals("1")) {
				SetNtFreshmanDialogOpen(1);
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_TOGGLE, true);
			} else if (value.Equals("2")) {
				SetNtFreshmanDialogOpen(1);
				Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_TOGGLE, false);
			}
		}
	}

    private static string GetViewStringId(string str)
	{
		// Example: base "mNtFreshmanDialogStr" with viewer id 12345 gives
		// "mNtFreshmanDialogStr12345", so each account has its own in-memory flag.
		int viewId = Cute.Certification.ViewerId;
		return str + viewId;
	}

	public static string mNtFreshmanDialogStr = "mNtFreshmanDialogStr";

    /// <summary>
    /// In-memory flags keyed by the viewer-suffixed name; CheckIsHasChoose reads only this
    /// dictionary, not the save data.
    /// </summary>
    private static Dictionary<string, int> m_HasOpenFlagDict = new Dictionary<string, int>();
	public static void SetNtFreshmanDialogOpen(int value) {
		string key = GetViewStringId(mNtFreshmanDialogStr);
		m_HasOpenFlagDict[key] = value;
		// Save data uses the bare name without the viewer suffix, unlike the dictionary key.
		Cute.Toolbox.SavedataManager.SetInt(mNtFreshmanDialogStr, value);
		Cute.Toolbox.SavedataManager.Save();
	}

    private static bool CheckIsHasChoose()
	{
		string key = GetViewStringId(mNtFreshmanDialogStr);
		int value = 0;
		if (m_HasOpenFlagDict.ContainsKey(key))
		{
			value = m_HasOpenFlagDict[key];	
		}
		// Any positive value counts as chosen; a missing key reads as 0.
		return value > 0;
	}


	public void Show(bool isShow) {
		this.gameObject.SetActive(isShow);	
	}


 

	IEnumerator StartLoadTexture()
	{
		LoadCardPanelTexture();	
        yield return null;
	}

	void AddEvent()
	{
        // The new button sends card index 0 with isNew true; the old button sends index 1 with
        // isNew false.
        EventDelegate.Set(m_btnNew.onClick, () =>
            {
                OnClick(0, true);  
            });

        EventDelegate.Set(m_btnOld.onClick, () =>
            {
                OnClick(1, false);
            });
	}


    void OnClick(int index, bool isNew) 
	{
		m_cardAnimation.OnClicked(index, true);

		Wizard.SystemText textData = Wizard.Data.SystemText;
		// Title and body text depend on the side picked; the body format string takes the title as
		// its argument.
		string ctext0 = isNew ? textData.Get("Nt_FreshMan_103") : textData.Get("Nt_FreshMan_104");
		string ctext1 = null;
		if (isNew)
			ctext1 = textData.Get("Nt_FreshMan_107", ctext0);
		else
			ctext1 = textData.Get("Nt_FreshMan_108", ctext0);
		
		DialogBase dia = UIManager.GetInstance().CreateDialogClose();
		dia.SetTitleLabel(ctext0);
		dia.SetText(ctext1, false);
		dia.SetSize(DialogBase.Size.S);
		dia.SetPanelDepth(2000);
		dia.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
		dia.SetButtonText(textData.Get("Common_0004"), textData.Get("Nt_FreshMan_109"), null, null);  
		// Confirm sets all four tutorial switches on for new or off for old, records the choice,
		// reports 1 for new or 2 for old, then requests destruction. Unity destroys the object at
		// the end of the frame, so the callback below still runs in this call.
		dia.onPushButton1 += delegate {
			dia.Close();
			this.gameObject.SetActive(false);
			NtFreshManTutorial.GetInstance().ToggleFreshman(NtFreshManTutorial.FreshManType.ALL, isNew);
            SetNtFreshmanDialogOpen(1);
			Tutorial.NtTutorialMgr.Instance.UpdateFreshmanState(isNew ? 1 : 2);
            CheckToShowBanner();
            Destroy(gameObject);

            if(m_OnCloseCallBack != null)
            {
                m_OnCloseCallBack();
            }
		};
		// Cancel closes only the confirmation; the card dialog stays open for another pick.
		dia.onPushButton2 += delegate {
			dia.Close();
		};
	}

    private void LoadCardPanelTexture()
	{
		UIManager ui = UIManager.GetInstance();
		ResourcesManager resourceManager = Cute.Toolbox.ResourcesManager;

        List<string> assetList = new List<string>();
        List<string> texnameList = new List<string>();
        // Paths built with false as the last argument are collected for the group load; once it
        // finishes, each texture is fetched by the same name with true as the last argument.
        for (int i = 0; i < loadTexList.Length; i++)
        {
            string strCellId = loadTexList[i];
            string strAssetPath = resourceManager.GetAssetTypePath(strCellId, ResourcesManager.AssetLoadPathType.NtFreshMan, false);
            assetList.Add(strAssetPath);
            texnameList.Add(strCellId);
        }

        resourceManager.StartCoroutine_LoadAssetGroupSync(assetList, () =>
            {
                // The loop bound is m_TexList.Length, while names come from texnameList, which has
                // loadTexList.Length entries.
                for (int i = 0, length = m_TexList.Length; i < length; i++)
                {
                    UITexture _targetTexture = m_TexList[i];
                    string strCellId = texnameList[i];

                    _targetTexture.mainTexture = resourceManager.LoadObject(resourceManager.GetAssetTypePath(strCellId, ResourcesManager.AssetLoadPathType.NtFreshMan, true)) as Texture;
                }
            });
	}


	void InitAni()
	{
		// Positions are re-saved on every call, but the card list goes to the animation only on
		// the first.
		SaveCardPanelDefaultPosition();
		if (!cardAnimationInitialized)
		{
			cardAnimationInitialized = true;
			if (m_cardAnimation!=null)
			{
				GameObject[] cell = new GameObject[m_CardList.Length];
				for (int i = 0; i < m_CardList.Length; i++)
				{
					cell[i] = m_CardList[i].gameObject;
				}
				m_cardAnimation.SetCardPanelList(cell);
			}
		}
	}


    protected void SaveCardPanelDefaultPosition()
    {
        // An empty card list returns early and leaves _cardObjectDefaultPosition null.
        if (m_CardList.Length <= 0) return;

        _cardObjectDefaultPosition = new Vector3[m_CardList.Length];
        for (int i = 0; i < m_CardList.Length; ++i)
		{
            _cardObjectDefaultPosition[i] = m_CardList[i].transform.localPosition;
		}
        m_cardAnimation.UpdateCardPanelDefaultPosition(_cardObjectDefaultPosition);
    }

    protected void RestoreCardPanelPosition()
	{
		if (m_CardList != null)
		{
			for (int i = 0; i < m_CardList.Length; i++)
			{
				if (m_CardList[i] != null)
				{
                    // Uses the positions saved in Awake; null cards are skipped.
                    m_CardList[i].transform.localPosition = _cardObjectDefaultPosition[i];
					m_CardList[i].gameObject.SetActive(true);
					UITweenAlpha ew = m_CardList[i].GetComponent<UITweenAlpha>();
					if (ew != null)
					{
                        // Any leftover UITweenAlpha component is removed from each card before the
                        // appear animation starts.
                        UnityEngine.Component.Destroy(ew);
					}
				}
			}
		}
	}

    protected void StartCardPanelAppearAnimation()
	{
		if (m_cardAnimation != null)
		{
			m_cardAnimation.StartCardPanelAnimation();
		}
	}
}


/// <summary>
/// Each frame, when the target widget's draw call queue changes, sets every child renderer's
/// material queue, inactive children included, to one above it so they draw over the widget.
/// </summary>
public class NtFreshmanPartical: MonoBehaviour
{
    public UIWidget target;

    void Update()
    {
        AdjustRQ();
    }

    /// <summary>
    /// The last draw call queue applied; renderers are updated only when the queue differs.
    /// Example: queue 3000 sets the materials to 3001.
    /// </summary>
    private int oldRQ = 0;

    public void AdjustRQ()
    {
        if (target == null || target.drawCall == null)
        {
            return;
        }

        if (target.drawCall.renderQueue == oldRQ)
        {
            return;
        }

        Renderer[] renders = transform.GetComponentsInChildren<Renderer>(true);
        if (renders == null)
        {
            return;
        }
        for (int i = 0; i < renders.Length; i++)
        {
            if (renders[i].material != null)
            {
                renders[i].material.renderQueue = target.drawCall.renderQueue + 1;
            }
        }
        oldRQ = target.drawCall.renderQueue;
    }
}


/// <summary>
/// Lazy singleton that reads and writes four tutorial-step switches in player prefs.
/// </summary>
public class NtFreshManTutorial
{
    public enum FreshManType
	{
		ALL = 0,
		ANY = 1,
		SELELCT_CLASS,
		STORY,
		BATTLE_CLASS_TIP,
		BATTLE_FAILED_TIP
	}

	private static NtFreshManTutorial m_inst;

	private NtFreshManTutorial()
	{
	}

	public static NtFreshManTutorial GetInstance()
	{
		if (m_inst == null)
		{
			m_inst = new NtFreshManTutorial();
		}
		return m_inst;
	}

	/// <summary>
	/// When the new-hand feature flag is off, every type reads as enabled. ALL is true only if all
	/// four switches are true, and ANY if at least one is; the final return covers values outside
	/// the listed cases.
	/// </summary>
	public bool IsFreshMan(FreshManType type)
	{
		if (!OpenFlagMgr.IsEnabled(OpenFlagType.NEW_HAND_FLAG))	{ // 不开新手
			return true;
		}

		switch (type)
		{
			case FreshManType.SELELCT_CLASS:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_SELELCT_CLASS);
			case FreshManType.STORY:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_STORY);
			case FreshManType.BATTLE_CLASS_TIP:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_CLASS_TIP);
			case FreshManType.BATTLE_FAILED_TIP:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_FAILED_TIP);
			case FreshManType.ALL:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_SELELCT_CLASS) && 
				       Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_STORY) && 
				       Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_CLASS_TIP) && 
				       Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_FAILED_TIP);
			case FreshManType.ANY:
				return Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_SELELCT_CLASS) || 
				       Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_STORY) || 
				       Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_CLASS_TIP) || 
				Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_FAILED_TIP);
		}
		return true;
	}

	/// <summary>
	/// ALL writes all four switches with the same value; ANY writes nothing.
	/// </summary>
	public void ToggleFreshman(FreshManType type, bool isUseFreshMan)
	{
		switch (type)
		{
		case FreshManType.SELELCT_CLASS:
            Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_SELELCT_CLASS, isUseFreshMan);
			break;
		case FreshManType.STORY:
            Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_STORY, isUseFreshMan);
			break;
		case FreshManType.BATTLE_CLASS_TIP:
            Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_CLASS_TIP, isUseFreshMan);
			break;
		case FreshManType.BATTLE_FAILED_TIP:
            Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_FAILED_TIP, isUseFreshMan);
			break;
		case FreshManType.ALL:
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_SELELCT_CLASS, isUseFreshMan);
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_STORY, isUseFreshMan);
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_CLASS_TIP, isUseFreshMan);
			Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.NT_FRESHMAN_OP_BATTLE_FAILED_TIP, isUseFreshMan);
			break;
		case FreshManType.ANY:
			break;
		}
	}
}
