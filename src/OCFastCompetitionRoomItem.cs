/*
 * Draws one table card in the fast competition room: each of two seats shows either its occupant's
 * emblem, rank icon, sex sprite, name and invite/online state, or an empty seat number. The card
 * also shows the table's status text, a row of game-count markers and the selected-seat highlight.
 * UpdateUI reads the table from the OCFastCompetitionManager singleton and loads assets through
 * Toolbox.ResourcesManager. It binds the button handlers to the OCFastCompetitionRoomUI stored by
 * InitUI, so InitUI must run before any click arrives. Every asset path this item requests is kept
 * in assetList and released as one group in OnDestroy, and a non-zero entering player id starts an
 * entry effect over that player's seat.
 */
using Cute;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Wizard;

public class OCFastCompetitionRoomItem : MonoBehaviour {

    [SerializeField]
    public UILabel TxtTableId;

    [SerializeField]
    public GameObject BtnClickLeft;

    [SerializeField]
    public GameObject BtnClickRight;

    [SerializeField]
    public GameObject isMyselfObjLeft;
    [SerializeField]
    public GameObject isMyselfObjRight;

    [SerializeField]
    public GameObject isOnlineObjLeft;
    [SerializeField]
    public GameObject isOnlineObjRight;

	[SerializeField]
	public UITexture TexHeadLeft;

	[SerializeField]
	public UISprite SpSexLeft;

	[SerializeField]
	public UISprite SpStatusLeft;

	//対戦ボードランク画像
	[SerializeField]
	public UITexture TexRankLeft;

    //空き表示
    [SerializeField]
    public GameObject NoBodyObjLeft;

    //チーム禁止禁止等
    [SerializeField]
    public GameObject SelectObjLeft;

	[SerializeField]
	public UILabel TxtNOLeft;

    [SerializeField]
	public UILabel TxtNameLeft;

    [SerializeField]
	public UITexture TexHeadRight;

	[SerializeField]
	public UISprite SpSexRight;

	[SerializeField]
	public UISprite SpStatusRight;

    //対戦ボードランク画像
    [SerializeField]
    public UITexture TexRankRight;

    //空き表示
    [SerializeField]
    public GameObject NoBodyObjRight;

    //チーム禁止禁止等
    [SerializeField]
    public GameObject SelectObjRight;

    [SerializeField]
    public UILabel TxtNORight;

    [SerializeField]
    public UILabel TxtNameRight;

    //数取得グリッド背景
    [SerializeField]
    public UIGrid GridBg;

    //数取得
    [SerializeField]
    public UISprite ItemBg;

    //数取得ポイントグリッド前景
    [SerializeField]
    public UIGrid GridFg;

    //数取得ポイント
    [SerializeField]
    public UISprite ItemFg;

    //対戦中文字
    [SerializeField]
    public UILabel TxtStatus;

    //対戦中アニメ
    [SerializeField]
    public UISprite ImgConnecting;

    /// <summary>
    /// Distinct asset paths this item has requested, including those returned for the entry effect.
    /// A path already listed is not requested again, and the whole list is released in OnDestroy.
    /// </summary>
    private List<string> assetList = new List<string> ();

    /// <summary>
    /// Owning room script assigned in InitUI. The click and drag handlers set in UpdateUI call into
    /// it.
    /// </summary>
    private OCFastCompetitionRoomUI mainScript;

    /// <summary>
    /// UpdateUI uses index 1 for an invited competitor who is online and index 0 for every other
    /// occupied seat.
    /// </summary>
    public static string[] SpStatuSpriteName = {
            "nt_offline_race_tag_00",
            "nt_offline_race_tag_01",
            "nt_offline_race_tag_02"
    };
    

    /// <summary>
    /// Stores the parent script that the seat buttons report to, and hides both sex sprites.
    /// </summary>
    public void InitUI(OCFastCompetitionRoomUI script)
    {
        mainScript = script;
        
        SpSexLeft.gameObject.SetActive (false);
        SpSexRight.gameObject.SetActive (false);
    }

    /// <summary>
    /// Can be called repeatedly on the same item: every call reassigns the seat handlers and
    /// rebuilds the marker rows. seatID selects which seat gets the highlight, and a non-zero
    /// enterPlayerId triggers the entry effect if that player sits at this table.
    /// </summary>
    public void UpdateUI(int tableID , int seatID,int enterPlayerId = 0)
    {
        // Markers are cleared before the lookup so an unknown table does not keep the indicators
        // of a previously shown one.
        isMyselfObjLeft.SetActive(false);
        isMyselfObjRight.SetActive(false);
        isOnlineObjLeft.SetActive(false);
        isOnlineObjRight.SetActive(false);
        TxtTableId.text = tableID.ToString();

        // For an unknown table only the id label and these markers change. Every other widget
        // keeps its previous content.
        if (!OCFastCompetitionManager.GetInstance ().OCFastCompetitonTableDic.ContainsKey (tableID))
        {
            return;
        }

        OCFastCompetitionTable table = OCFastCompetitionManager.GetInstance().OCFastCompetitonTableDic[tableID];
        // Runs before the competitors, CompetitionState and CompetitionNum are read below.
        table.checkState();
        OCFastCompetitor competitorLeft = table.CompetitorLeft;
        // Seats are numbered two per table, for example table 3 gives left seat 5 and, below,
        // right seat 6.
        int leftID = tableID * 2 - 1;

        // An empty seat hides the emblem, shows the placeholder and displays the seat number
        // instead of a name.
        if (competitorLeft == null) {
            TexHeadLeft.gameObject.SetActive (false);
            NoBodyObjLeft.SetActive (true);
            TxtNOLeft.text = leftID.ToString();
            TxtNameLeft.text = "";
		} else {

            if (competitorLeft.ViewerId == PlayerStaticData.UserViewerID)
            {
                isMyselfObjLeft.SetActive(true);
            } else
            {
                isMyselfObjLeft.SetActive(false);
            }

            TexHeadLeft.gameObject.SetActive (true);
			NoBodyObjLeft.SetActive (false);

			//画像以外を白にする。
			if (competitorLeft.InviteState != 0 && competitorLeft.IsOnline) {
				TexHeadLeft.color = Color.white;
				TexRankLeft.color = Color.white;
				SpSexLeft.color = Color.white;
				SpStatusLeft.gameObject.SetActive (true);
				SpStatusLeft.spriteName = SpStatuSpriteName [1];
			} else {
				TexHeadLeft.color = Color.gray;
				TexRankLeft.color = Color.gray;
				SpSexLeft.color = Color.gray;
				SpStatusLeft.gameObject.SetActive (true);
				SpStatusLeft.spriteName = SpStatuSpriteName [0];
                if (competitorLeft.InviteState != 0 && !competitorLeft.IsOnline)
                {
                    isOnlineObjLeft.SetActive(true);
                }
			}

            ResourcesManager resMgr = Toolbox.ResourcesManager;
            // Only paths this item has not requested before are queued. If both are already known,
            // onFinished runs immediately instead of waiting for a load.
            List<string> downloadList = new List<string>();
            {
                string path = resMgr.GetAssetTypePath(competitorLeft.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M);
                if (!assetList.Contains(path))
                {
                    assetList.Add(path);
                    downloadList.Add(path);
                }

                path = resMgr.GetAssetTypePath(competitorLeft.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
                if (!assetList.Contains(path))
                {
                    assetList.Add(path);
                    downloadList.Add(path);
                }
            }

			// Applies the emblem and rank textures after their assets are available. It runs
			// either as the completion callback of the group load or synchronously below.
			System.Action onFinished = () => {
				Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHeadLeft, competitorLeft.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
				TexRankLeft.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(competitorLeft.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true),true) as Texture;
			};

            if (downloadList.Count > 0)
            {
                resMgr.StartCoroutine_LoadAssetGroupAsync(downloadList, onFinished, true);
            }
            else
            {
                onFinished.Call();
            }

			SpSexLeft.spriteName =  competitorLeft.SexCode;
		TxtNameLeft.text = competitorLeft.UserName;
		}

        // Right seat repeats the left-seat logic with the even seat number.
        OCFastCompetitor competitorRight = table.CompetitorRight;
        int rightID = tableID * 2;

        if (competitorRight == null) {
            TexHeadRight.gameObject.SetActive (false);
            NoBodyObjRight.SetActive (true);
            TxtNORight.text = rightID.ToString();
            TxtNameRight.text = "";
		} else {

            if (competitorRight.ViewerId == PlayerStaticData.UserViewerID)
            {
                isMyselfObjRight.SetActive(true);
            }
            else
            {
                isMyselfObjRight.SetActive(false);
            }

            TexHeadRight.gameObject.SetActive (true);
            NoBodyObjRight.SetActive (false);

            //画像以外を白にする。
			if (competitorRight.InviteState != 0 && competitorRight.IsOnline) {
				TexHeadRight.color = Color.white;
				TexRankRight.color = Color.white;
				SpSexRight.color = Color.white;
				SpStatusRight.gameObject.SetActive (true);
				SpStatusRight.spriteName = SpStatuSpriteName [1];
			} else {
				TexHeadRight.color = Color.gray;
				TexRankRight.color = Color.gray;
				SpSexRight.color = Color.gray;
				SpStatusRight.gameObject.SetActive (true);
				SpStatusRight.spriteName = SpStatuSpriteName [0];
                if (competitorRight.InviteState != 0 && !competitorRight.IsOnline)
                {
                    isOnlineObjRight.SetActive(true);
                }
			}


            ResourcesManager resMgr = Toolbox.ResourcesManager;
            List<string> downloadList = new List<string>();
            {
                string path = resMgr.GetAssetTypePath(competitorRight.UserEmblemID.ToString(), ResourcesManager.AssetLoadPathType.Emblem_M);
                if (!assetList.Contains(path))
                {
                    assetList.Add(path);
                    downloadList.Add(path);
                }

                path = resMgr.GetAssetTypePath(competitorRight.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S);
                if (!assetList.Contains(path))
                {
                    assetList.Add(path);
                    downloadList.Add(path);
                }
            }

			System.Action onFinished = () => {
                Wizard.Data.Master.EmblemMgr.SetEmblemTextureOrMaterial(TexHeadRight, competitorRight.UserEmblemID, PlayerStaticData.EmblemTexSize.M);
                TexRankRight.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(competitorRight.Rank.ToString("00"), ResourcesManager.AssetLoadPathType.RankIcon_S, true),true) as Texture;
			};

            if (downloadList.Count > 0)
            {
                resMgr.StartCoroutine_LoadAssetGroupAsync(downloadList, onFinished, true);
            }
            else
            {
                onFinished.Call();
            }

			SpSexRight.spriteName = competitorRight.SexCode;
			TxtNameRight.text = competitorRight.UserName;
		}

		// InviteFinish uses its own text and a larger 134x52 icon, and this branch leaves the icon
		// color unchanged. The other two states use the 26x30 ready icon, and the Invite text is
		// wrapped in NGUI color markup to show it in yellow.
		if (table.CompetitionState == OCFastCompetitionTable.TableType.InviteFinish) {
			TxtStatus.text = Data.SystemText.Get ("Nt_Offline_103");
			ImgConnecting.spriteName = "nt_offline_race_icon_02";
			ImgConnecting.width = 134;
			ImgConnecting.height = 52;
		} else if (table.CompetitionState == OCFastCompetitionTable.TableType.Invite) {
			TxtStatus.text = "[ffff00]" + Data.SystemText.Get ("Nt_Offline_020") + "[-]";
			ImgConnecting.color = Color.white;
			ImgConnecting.spriteName = "nt_offline_race_icon_ready_00";
			ImgConnecting.width = 26;
			ImgConnecting.height = 30;
		} else {
			TxtStatus.text = Data.SystemText.Get ("Nt_Offline_021");
			ImgConnecting.color = Color.white;
			ImgConnecting.spriteName = "nt_offline_race_icon_ready_00";
			ImgConnecting.width = 26;
			ImgConnecting.height = 30;
		}

		// Markers are 20 pixels wide in 22-pixel cells, leaving a 2-pixel gap between them. The
		// background row shows the manager's total game count and the foreground row shows this
		// table's CompetitionNum.
		int totalNum = OCFastCompetitionManager.GetInstance().GetCompetitionTotalGame();
		int itemWidth = 20;
		ItemBg.width = itemWidth;
		ItemFg.width = itemWidth;
		GridBg.cellWidth = itemWidth+2;
		GridFg.cellWidth = itemWidth+2;

		// Existing children are hidden first and then reactivated up to the needed count, and the
		// template is cloned only for the shortfall. For example, with 3 children and totalNum 5,
		// the 3 are reused and 2 clones are added, while surplus children stay hidden.
		int transformNumBg = GridBg.transform.childCount;
		for (int i = 0; i < transformNumBg; i++) {
			GridBg.transform.GetChild (i).gameObject.SetActive (false);
		}
		for (int i = 0; i < totalNum; i++) {
			GameObject item;
			if (i < transformNumBg) {
				item = GridBg.transform.GetChild (i).gameObject;
			} else {
				item = NGUITools.AddChild (GridBg.gameObject,ItemBg.gameObject);
			}
			item.SetActive (true);
		}
		// Repositioning runs after activation so the grid lays out only the markers now shown.
		GridBg.Reposition();

		int transformNumFg = GridFg.transform.childCount;
		for (int i = 0; i < transformNumFg; i++) {
			GridFg.transform.GetChild (i).gameObject.SetActive (false);
		}
		// Same reuse scheme as the background row, driven by the table's CompetitionNum.
		for (int i = 0; i < table.CompetitionNum; i++) {
			GameObject item;
			if (i < transformNumFg) {
				item = GridFg.transform.GetChild (i).gameObject;
			} else {
				item = NGUITools.AddChild (GridFg.gameObject,ItemFg.gameObject);
			}
			item.SetActive (true);
		}
		GridFg.Reposition();

        // Highlights the seat whose number matches seatID. A seatID from another table clears both
        // seats.
        if (seatID == leftID)
        {
            SelectObjLeft.SetActive(true);
            SelectObjRight.SetActive(false);
        }
        else if (seatID == rightID)
        {
            SelectObjRight.SetActive(true);
            SelectObjLeft.SetActive(false);
        } else
        {
            SelectObjRight.SetActive(false);
            SelectObjLeft.SetActive(false);
        }


		// Assigning onClick replaces any earlier handler, so repeated updates do not stack
		// callbacks. The lambda captures this call's seat number and competitor, which is null for
		// an empty seat.
		UIEventListener.Get(BtnClickLeft).onClick = (go) => {
            mainScript.OnClickChoose(leftID,competitorLeft);
		};
        // Drags that start on a seat button are forwarded to the room so page swiping still works
        // over the buttons.
        UIEventListener.Get(BtnClickLeft).onDrag = (btn, delta) =>
        {
            mainScript.onDragPage(btn, delta);
        };
        UIEventListener.Get(BtnClickLeft).onDragEnd = (btn) =>
        {
            mainScript.onDragPageEnd(btn);
        };
        UIEventListener.Get(BtnClickRight).onClick = (go) => {
            mainScript.OnClickChoose(rightID,competitorRight);
		};
        UIEventListener.Get(BtnClickRight).onDrag = (btn, delta) =>
        {
            mainScript.onDragPage(btn, delta);
        };
        UIEventListener.Get(BtnClickRight).onDragEnd = (btn) =>
        {
            mainScript.onDragPageEnd(btn);
        };

        // Removes an effect left over from an earlier entry before a new one can start.
        if (_enterEffectObj != null)
        {
            Destroy(_enterEffectObj);
        }
        // The left seat is checked first. Because the coroutine is started on the UIManager
        // instance, its lifetime is tied to that object rather than to this item.
        if (enterPlayerId != 0)
        {
            if (competitorLeft != null && competitorLeft.ViewerId == enterPlayerId)
            {
                UIManager.GetInstance().StartCoroutine(playerEnterCo(true));
            }
            else if (competitorRight != null && competitorRight.ViewerId == enterPlayerId)
            {
                UIManager.GetInstance().StartCoroutine(playerEnterCo(false));
            }
        }
	}

    /// <summary>
    /// Instance of the entry effect currently shown, or null when none is active.
    /// </summary>
    private GameObject _enterEffectObj = null;

    /// <summary>
    /// Set while the effect's shaders are being prepared and cleared by the completion callback,
    /// which the coroutine polls each frame.
    /// </summary>
    private bool isLoadingEffect;

    /// <summary>
    /// Entry animation: it instantiates the effect, waits for its preparation, grays the seat and
    /// attaches the effect under the seat's emblem. After 0.5 seconds it sets the sex sprite white
    /// and tweens the emblem and rank back to white over 0.5 seconds, then destroys the effect
    /// after another 0.5 seconds.
    /// </summary>
    private IEnumerator playerEnterCo(bool isLeft)
    {
        _enterEffectObj = UnityEngine.Object.Instantiate(Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("nt_btl_other_up", ResourcesManager.AssetLoadPathType.Effect2D, true), true) as GameObject);
        isLoadingEffect = true;
        // The paths returned for the effect join assetList so that OnDestroy also releases them.
        assetList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_enterEffectObj, () => { isLoadingEffect = false; }, false,false));
        while (isLoadingEffect)
        {
            yield return null;
        }

        if (isLeft)
        {
            TexHeadLeft.color = Color.gray;
            TexRankLeft.color = Color.gray;
            SpSexLeft.color = Color.gray;
            if (_enterEffectObj != null)
            {
                _enterEffectObj.transform.parent = TexHeadLeft.gameObject.transform;
            }
        }
        else
        {
            TexHeadRight.color = Color.gray;
            TexRankRight.color = Color.gray;
            SpSexRight.color = Color.gray;
            if (_enterEffectObj != null)
            {
                _enterEffectObj.transform.parent = TexHeadRight.gameObject.transform;
            }
        }

        if (_enterEffectObj != null)
        {
            // Local position is relative to the emblem texture it was just parented under.
            _enterEffectObj.transform.localPosition = new Vector3(0f, -93f, 1f);
            _enterEffectObj.transform.localScale = Vector3.one;
            _enterEffectObj.SetActive(true);
        }


        yield return new WaitForSeconds(0.5f);

        if (isLeft)
        {
            SpSexLeft.color = Color.white;
            TweenColor.Begin(TexHeadLeft.gameObject, 0.5f, Color.white);
            TweenColor.Begin(TexRankLeft.gameObject, 0.5f, Color.white);
        }
        else
        {
            SpSexRight.color = Color.white;
            TweenColor.Begin(TexHeadRight.gameObject, 0.5f, Color.white);
            TweenColor.Begin(TexRankRight.gameObject, 0.5f, Color.white);
        }

        yield return new WaitForSeconds(0.5f);

        if (_enterEffectObj != null)
        {
            Destroy(_enterEffectObj);
        }
        _enterEffectObj = null;
    }

    /// <summary>
    /// Releases every asset path this item requested, for the seats and for any entry effects.
    /// </summary>
    void OnDestroy()
    {
        Toolbox.ResourcesManager.RemoveAssetGroup(assetList);
    }
}
