/*
 * Drives one player's battle status HUD: deck, graveyard and hand counts, PP pips and EP slots,
 * plus slide-in and slide-out tweens for the PP panel, EP panel and a decoration panel. Start
 * caches default local positions in DefaultPosDict, zeroes the readouts, parks the PP and EP
 * panels off screen and inactive, and builds the decoration panel from Resources if none is
 * assigned. ShowPpEp, HideUI and ShowStatusPanelAlways tween relative to those cached positions,
 * so they need Start to have run first. SetUp must supply the battle manager before SetEp reaches
 * its zero-evolution branch. SetPp compares each new PP count with the previous one to pick which
 * pips get effects, and a registered callback hears 2 when a pip effect starts and 0 when it ends.
 */
using System.Collections;
using UnityEngine;
using Cute;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.UI;
using System.Collections.Generic;

//プレイヤー1のステータスパネルです
public class PlayerStatusPanelControl : MonoBehaviour, IStatusPanelControl
{
    /// <summary>
    /// Filled in Start. SetPp and PlayIncreasePpAnimation start pip effects through it.
    /// </summary>
    EffectMgr                   m_EfcMgrIns;

    /// <summary>
    /// Stays null until SetUp. SetEp dereferences it whenever evo is 0 or less.
    /// </summary>
    BattleManagerBase _battleMgr = null;

    //パネルそのもの
    [SerializeField] GameObject StatusPanel = null;
    [SerializeField] GameObject PPPanel = null;
    [SerializeField] GameObject StatusPanelAllwaysDisp = null;
    [SerializeField] UISprite   EpPanel = null;

    [SerializeField] UISprite   DeckIconSprite = null;
    [SerializeField] UISprite   GraveIconSprite = null;
    //デッキ
    [SerializeField] UILabel DeckLabel = null;
    [SerializeField] UILabel DeckLabelAlwaysDisp = null;
    //墓地
    [SerializeField] UILabel GraveLabel = null;
    [SerializeField] UILabel GraveLabelAlwaysDisp = null;
    //PP
    [SerializeField] UILabel PPLabel = null;
    [SerializeField] UILabel PPLineLabel = null;
    [SerializeField] UILabel PPMaxLabel = null;
    /// <summary>
    /// SetPp indexes entries 0 to 9 on every call, so this array must hold at least ten sprites.
    /// </summary>
    [SerializeField] UISprite[] PPList = null;
    //EP
    [SerializeField] UILabel EpLabel = null;
    /// <summary>
    /// ShowPpEp, SetEp and the EP animations index entries 0 to 2.
    /// </summary>
    [SerializeField] UISprite[] EpList = null;
    [SerializeField] UISprite   EpIcon = null;

    //手札数
    [SerializeField] UILabel HandCountLabel = null;
    [SerializeField] UILabel HandCountLabelAlwaysDisp = null;
    [SerializeField] UISprite HandCountIconSpriteAlwaysDisp = null;

    //クラス情報
    [SerializeField] GameObject ClassInfoMation = null;

    [SerializeField] private UITexture TextureActivity = null;

    /// <summary>
    /// The always-display panel starts this far below its cached position and rises over the time
    /// below.
    /// </summary>
    private const float ALWAYS_STATUS_PANEL_SHOW_ANIMATION_OFFSET = 350f;
    private const float ALWAYS_STATUS_PANEL_SHOW_ANIMATION_SECOND = 0.5f;

    bool isPlayer;

    // PP減少演出用に、直前にセットされたPP数を記憶しておくフィールド
    private int m_beforePpNum = 0;

    /// <summary>
    /// Keys "StatusPanel", "PPPanel", "EpPanel" and "StatusPanelAllwaysDisp" are written only in
    /// Start. Reading them earlier throws, because the dictionary is still null.
    /// </summary>
    private IDictionary<string, Vector3> DefaultPosDict;

    // NT_DecorationPanelのPrefab
    public GameObject DecorationPanel;

    /// <summary>
    /// World position of the PP label, or Vector3.zero when no label is assigned.
    /// </summary>
    public Vector3 PPLabelPosition
    {
        get
        {
            if (PPLabel == null)
            {
                return Vector3.zero;
            }
            else
            {
                return PPLabel.transform.position;
            }
        }
    }
    /// <summary>
    /// The cached EP position shifted 300 down and 50 forward. For a default of (0,0,0) this gives
    /// (0,-300,50). ShowPpEp uses it as the slide-in start and HideUI as the slide-out target.
    /// </summary>
    public Vector3 EpPanelOffScreenPosition
    {
        get
        {
            return DefaultPosDict["EpPanel"] + (Vector3.down * 300.0f) + (Vector3.forward * 50.0f);
        }
    }

    //ハイライトエフェクト用コールバック
    System.Action<int> PpEffectCallback;

    private const int HIDE_X_VALUE = 310;

    //**************************************************
    void Start()
    {
        // Must be set before SetPp runs below, although SetPp(0,0) with m_beforePpNum at 0 starts
        // no effects.
        m_EfcMgrIns = GameMgr.GetIns().GetEffectMgr();


        // This shift happens before the PP position is cached, so on iPhone X the stored default
        // already includes x = -255.
        if (UIManager.IsIphoneX)
        {
            PPPanel.transform.localPosition = new Vector3( -255.0f,
                                                           PPPanel.transform.localPosition.y,
                                                           PPPanel.transform.localPosition.z );
        }


        // SetUpで登録しても良いが、PlayerStatusPanelControlは2つあるのでわざわざSetUpで登録する必要はない気がする
        DefaultPosDict = new Dictionary<string, Vector3>();
        // These cached local positions become the targets of every later show tween.
        DefaultPosDict["StatusPanel"] = StatusPanel.transform.localPosition;
        DefaultPosDict["PPPanel"] = PPPanel.transform.localPosition;
        // The EP default comes from a global constant rather than the panel's current transform.
        DefaultPosDict["EpPanel"] = Global.EP_PANEL_POSITION_PLAYER;
        DefaultPosDict["StatusPanelAllwaysDisp"] = StatusPanelAllwaysDisp.transform.localPosition;

        // 初期表示を0にしておく
        m_beforePpNum = 0;
        // With max 0, all ten pips get alpha 0. With the previous count reset to 0, no pip counts
        // as gained or lost, so no effect plays.
        SetPp(0, 0);

        SetDeck(0);
        SetGrave(0);

        // Same off-screen start that ShowPpEp resets to before its slide-in: 300 to the right of
        // the cached PP position.
        PPPanel.transform.localPosition = DefaultPosDict["PPPanel"] + Vector3.right * 300.0f;
        EpPanel.transform.localPosition = EpPanelOffScreenPosition;

        PPPanel.SetActive(false);
        EpPanel.gameObject.SetActive(false);
        StatusPanelAllwaysDisp.gameObject.SetActive(false);

        // 装飾パネルを生成する
        if (DecorationPanel == null)
        {
            // The prefab is loaded only when no panel was assigned. It is parented beside this
            // panel, and its local scale is reset to one after reparenting.
            DecorationPanel = Instantiate(Resources.Load<GameObject>("UI/ZenvaLor_DecorationPanel"));
            DecorationPanel.transform.parent = transform.parent;
            DecorationPanel.transform.localScale = Vector3.one;
            // OnEnableで初回anchor計算が行われるので先にAnchorを非表示して結果を表示した瞬間安定させる
            GameObject decorationPanelAnchorB = DecorationPanel.transform.Find("AnchorB").gameObject;
            UIAnchor anchor = decorationPanelAnchorB.GetComponent<UIAnchor>();
            // The panel is deactivated before the anchor is given the UI camera and enabled.
            DecorationPanel.SetActive(false);
            anchor.uiCamera = UIManager.GetInstance().getCamera();
            anchor.enabled = true;

            if (UIManager.IsIphoneX)
            {
                // On iPhone X the decoration icon gets its own sprite, size and position. The
                // sprite is disabled while these change and re-enabled afterwards.
                GameObject decorationSprite = this.DecorationPanel.transform.Find("AnchorB/Deco"
                                                                         + "ration/Icon").gameObject;

                UISprite sprite = decorationSprite.GetComponent<UISprite>();
                sprite.enabled = false;
                sprite.spriteName = "nt_battle_skill_connect_iphoneX";
                sprite.width = 558;
                sprite.height = 142;
                sprite.transform.localPosition = new Vector3( -100.0f,
                                                              -240.0f,
                                                              sprite.transform.localPosition.z );
                sprite.transform.localScale = Vector3.one;
                sprite.enabled = true;
                // The status panel's parent anchor gets the UI camera only if it has a UIAnchor.
                GameObject statusPanelObj = StatusPanel.transform.parent.gameObject;
                UIAnchor anchorRight = statusPanelObj.GetComponent<UIAnchor>();
                if (anchorRight != null)
                {
                    anchorRight.uiCamera = UIManager.GetInstance().getCamera();
                    anchorRight.enabled = true;
                }
            }
        }

        // Atlases are attached to this panel and to the three separately positioned panels.
        List<GameObject> atlasAttachObjects = new List<GameObject>();
        atlasAttachObjects.Add(base.gameObject);
        atlasAttachObjects.Add(PPPanel);
        atlasAttachObjects.Add(EpPanel.gameObject);
        atlasAttachObjects.Add(DecorationPanel.gameObject);
        UIManager.GetInstance().AttachAtlas(atlasAttachObjects, true);



        // 塗りが荒くなるので画像サイズを少し大きくする
        UISprite ppsprite = this.PPPanel.transform.Find("PPIcon/PPSprite").GetComponent<UISprite>();
        ppsprite.width = 50;
        ppsprite.height = 24;

        if (UIManager.IsIphoneX)
        {
            // .gameObject is read on the Find result directly, so a missing AnchorBL child throws
            // on iPhone X.
            GameObject anchorBL = base.transform.Find("AnchorBL").gameObject;

            // 左下ステータス表示
            UIAnchor anchorLeft = anchorBL.GetComponent<UIAnchor>();
            if (anchorLeft != null)
            {
                // Moves the bottom-left status group right by 9% of the anchor's reference width
                // and up 37 pixels.
                anchorLeft.relativeOffset = new Vector2(0.09f, 0.0f);
                anchorLeft.pixelOffset = new Vector2(0.0f, 37.0f);
                anchorLeft.enabled = true;
            }
        }

        NtActivityManager naMan = NtActivityManager.GetInstance();
        DataMgr.BattleType bt = GameMgr.GetIns().GetDataMgr().m_BattleType;

        // The activity texture shows only in rank battles whose image name is non-empty. In every
        // other case it is hidden.
        if(!string.IsNullOrEmpty(naMan.RankBattleMyImg) && bt == DataMgr.BattleType.RankBattle)
        {
            MonoUtils.SetActive(this.TextureActivity, true);
            this.TextureActivity.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject(
                Cute.Toolbox.ResourcesManager.GetAssetTypePath(naMan.RankBattleMyImg, ResourcesManager.AssetLoadPathType.NtActivity, true), true, false) as Texture;
        }
        else
        {
            MonoUtils.SetActive(this.TextureActivity, false);
        }
    }

    public void SetUp(BattleManagerBase battleMgr)
    {
        // Provides the manager that SetEp reads NowTurnEvol from.
        _battleMgr = battleMgr;
    }

    //ステータスパネルを表示状態にします
    public void ShowStatus()
    {
        // With the always-show setting on, the always-display panel rises in. Otherwise the normal
        // panel is just activated.
        if (BattlePlayerViewBase.AlwaysShowStatusPanel)
        {
            ShowStatusPanelAlways();
        }
        else
        {
            StatusPanel.SetActive(true);
        }
    }

    public void ShowStatusPanelOnBattle()
    {
        // Toggles the always-display panel to match the setting, with no animation.
        StatusPanelAllwaysDisp.gameObject.SetActive(BattlePlayerViewBase.AlwaysShowStatusPanel);
    }

    public void ShowStatusPanelAlways()
    {
        if (BattlePlayerViewBase.AlwaysShowStatusPanel)
        {
            StatusPanelAllwaysDisp.gameObject.SetActive(true);

            // アニメーション開始位置
            var hiddenPanelPosition = DefaultPosDict["StatusPanelAllwaysDisp"] - (Vector3.up * ALWAYS_STATUS_PANEL_SHOW_ANIMATION_OFFSET);
            StatusPanelAllwaysDisp.transform.localPosition = hiddenPanelPosition;

            // 出現時アニメーション
            iTween.MoveTo(StatusPanelAllwaysDisp, iTween.Hash("position", DefaultPosDict["StatusPanelAllwaysDisp"],
                                                              "time", ALWAYS_STATUS_PANEL_SHOW_ANIMATION_SECOND,
                                                              "islocal", true,
                                                              "easetype", iTween.EaseType.easeInOutExpo));
        }
    }

    public void HideStatusPanelAlways()
    {
        if (BattlePlayerViewBase.AlwaysShowStatusPanel)
        {
            // Hides the always-display panel instantly, and only when the always-show setting is
            // on.
            StatusPanelAllwaysDisp.gameObject.SetActive(false);
        }
    }

    //PPとEPの表示状態にします
    public void ShowPpEp(bool isNotEPMax3, bool fixDirection = false)
    {
        // fixDirection forces the narrow two-slot layout and a fixed flip direction.
        if (fixDirection) isNotEPMax3 = true;

        if (isNotEPMax3)
        {
            //パネル座標変更(左へ)
            EpIcon.transform.localPosition      = new Vector3(-10.7f, 58.0f, 0.0f);
            EpPanel.spriteName = "battle_evo_base_02";
            EpList[0].spriteName = "battle_icon_evo_off_mini";
            EpList[1].spriteName = "battle_icon_evo_off_mini";
            EpList[2].spriteName = "battle_icon_evo_off_mini";
            //EP0の座標変更
            EpList[0].transform.localPosition   = new Vector3(-2.0f, -0.8f, 0.0f);
            //EP1の座標変更
            EpList[1].transform.localPosition   = new Vector3(-20.4f, -0.8f, 0.0f);
            //EP2を非表示へ
            EpList[2].gameObject.SetActive(false);

            {
                //フリップ
                var scale = fixDirection ? -Mathf.Abs( EpPanel.transform.localScale.x ) : -EpPanel.transform.localScale.x;
                EpPanel.transform.localScale = new Vector3( scale, EpPanel.transform.localScale.y, EpPanel.transform.localScale.z );
                var iconScale = fixDirection ? -Mathf.Abs( EpIcon.transform.localScale.x ) : -EpIcon.transform.localScale.x;
                EpIcon.transform.localScale = new Vector3( iconScale, EpIcon.transform.localScale.y, EpIcon.transform.localScale.z );
            }
        }
        else
        {
            //パネル座標変更(右へ)
            EpIcon.transform.localPosition      = new Vector3(9.6f, 58.0f, 0.0f);
            EpPanel.spriteName = "battle_evo_base_01";
            EpList[0].spriteName = "battle_icon_evo_off_mini";
            EpList[1].spriteName = "battle_icon_evo_off_mini";
            EpList[2].spriteName = "battle_icon_evo_off_mini";
            EpList[0].transform.localPosition   = new Vector3(-9.0f, -0.8f, 0.0f);
            EpList[1].transform.localPosition   = new Vector3(9.5f, -0.8f, 0.0f);
            EpList[2].transform.localPosition   = new Vector3(28.3f, -0.8f, 0.0f);
        }

        // Resetting to the off-screen positions first makes every show slide in from the same
        // place, whatever HideUI left.
        PPPanel.transform.localPosition = DefaultPosDict["PPPanel"] + Vector3.right * 300.0f;
        EpPanel.transform.localPosition = EpPanelOffScreenPosition;

        //指定座標表示
        iTween.MoveTo( PPPanel, iTween.Hash( "position", DefaultPosDict["PPPanel"],
                                             "time", 0.5f,
                                             "islocal", true,
                                             "easetype", iTween.EaseType.easeInOutExpo ) );
        // The EP panel follows the PP panel 0.1 seconds later.
        iTween.MoveTo( EpPanel.gameObject, iTween.Hash( "position", DefaultPosDict["EpPanel"],
                                                        "time", 0.5f,
                                                        "delay", 0.1f,
                                                        "islocal", true,
                                                        "easetype", iTween.EaseType.easeInOutExpo ) );

        //NT背景パネル表示
        //  すでに非表示になっていると同じアニメーションをしても to の値に移動してくれない
        //  DecorationPanel を隠した際にPPPanelと同じように右シフトしていないために表示直前にDecoration PanelのAnchoBが見えてしまう
        //  よって表示直前にオフセットさせることで、下で上がってくるアニメーションをさせる
        this.DecorationPanel.SetActive( true );
        this.DecorationPanel.transform.localPosition = Vector3.down * 300.0f;

        //指定座標表示
        iTween.MoveTo( this.DecorationPanel, iTween.Hash( "position", Vector3.zero,
                                             "time", 0.5f,
                                             "delay", 0.1f,
                                             "islocal", true,
                                             "easetype", iTween.EaseType.easeInOutExpo ) );

        // Both panels are activated after their tweens are queued.
        PPPanel.SetActive(true);
        EpPanel.gameObject.SetActive(true);
    }

    //PP,EP,NT背景パネル非表示
    public void HideUI()
    {
        // The PP target is the panel's current position plus 310 to the right, not its cached
        // default. All three panels stay active and are only moved away.
        iTween.MoveTo(PPPanel, iTween.Hash("position", PPPanel.transform.localPosition + Vector3.right * 310.0f,
                                           "time", 0.5f,
                                           "islocal", true,
                                           "easetype", iTween.EaseType.easeInOutExpo));
        iTween.MoveTo(EpPanel.gameObject, iTween.Hash("position", EpPanelOffScreenPosition,
                                           "time", 0.5f,
                                           "islocal", true,
                                           "easetype", iTween.EaseType.easeInOutExpo));
        //NT背景パネル非表示
        this.DecorationPanel.SetActive(true);
        iTween.MoveTo(this.DecorationPanel, iTween.Hash("position", Vector3.down * 300.0f,
                                           "time", 0.5f,
                                           "islocal", true,
                                           "easetype", iTween.EaseType.easeInOutExpo));
    }

    //デッキ
    public void SetDeck(int num)
    {
        // The normal and always-display labels are kept in step.
        DeckLabel.text      = num.ToString();
        DeckLabelAlwaysDisp.text = num.ToString();
    }

    //墓地
    public void SetGrave(int num)
    {
        GraveLabel.text     = num.ToString();
        GraveLabelAlwaysDisp.text = num.ToString();
    }

    public void SetHandCount(int num)
    {
        // Only the always-display label shows the hand count. The icon and label share a color
        // that ClassInfomationUIBase picks from the count.
        HandCountLabelAlwaysDisp.text     = num.ToString();

        // 状況に応じてステータスパネルの色を変化させます
        HandCountIconSpriteAlwaysDisp.color = HandCountLabelAlwaysDisp.color = ClassInfomationUIBase.GetHandCardCountColor(num);
    }

    //PPのセット
    public void SetPp( int num, int max )
    {
        // Pips below max are visible, and of those, pips below num are lit. A pip lit now but at
        // or above the previous count gets the highlight effect. A pip unlit now but below the
        // previous count gets the blink effect. For example, going from 3 to 5 with max 6
        // highlights pips 3 and 4. Going from 5 to 2 blinks pips 2, 3 and 4. A max above 10 shows
        // only ten pips.
        PPLabel.text = num.ToString();

        PPMaxLabel.text = max.ToString();

        for( int i = 0; i < 10; i++ )
        {
            if( i < max )
            {
                PPList[i].alpha = 1;
                //PP表示中
                if( i < num )
                {
                    PPList[i].spriteName = "battle_icon_cost_on";

                    //増加したPPにハイライトエフェクトを表示
                    if( i >= this.m_beforePpNum )
                    {
                        Effect eff_4 = m_EfcMgrIns.Start( EffectMgr.EffectType.CMN_UI_COST_2, PPList[i].transform.position );

                        if( PpEffectCallback != null )
                        {
                            StartCoroutine( RunPpEffectCallback( eff_4 ) );
                        }
                    }

                }
                else
                {
                    //PP表示不能中
                    PPList[i].spriteName = "battle_icon_cost_off";

                    //減少したPPに点滅エフェクトを表示
                    if( i < this.m_beforePpNum )
                    {
                        Effect eff_3 = m_EfcMgrIns.Start( EffectMgr.EffectType.CMN_UI_COST_3, PPList[i].transform.position );

                        if( PpEffectCallback != null )
                        {
                            StartCoroutine( RunPpEffectCallback( eff_3 ) );
                        }
                    }

                }
            }
            else
            {
                //ない(表示されない)PP
                PPList[i].alpha = 0;
            }
        }

        // Stored after the loop, so the next call compares against this count.
        this.m_beforePpNum = num;
    }

    public void PlayIncreasePpAnimation(int oldPp, int newPp)
    {
        // Plays only for a gain. For 2 → 4, pips 2 and 3 get the effect. Sprites and m_beforePpNum
        // are left unchanged.
        if( newPp <= oldPp )
        {
            return;
        }

        for( int i = oldPp; i < newPp; i++ )
        {
            Effect eff_4 = m_EfcMgrIns.Start( EffectMgr.EffectType.CMN_UI_COST_4, PPList[i].transform.position );

            if( PpEffectCallback != null )
            {
                StartCoroutine( RunPpEffectCallback( eff_4 ) );
            }
        }
    }

    //指定したエフェクトの再生が終了したらハイライト状態を終了するようにコールバックを呼び出す StartCoroutine する関数
    IEnumerator RunPpEffectCallback( Effect effect )
    {
        // Sends 2, waits at least one frame end, polls until the effect is off, then sends 0. Each
        // effect runs its own coroutine, so overlapping effects each send their own 0.
        PpEffectCallback.Call( 2 );

        yield return new WaitForEndOfFrame();

        while( effect.IsOn() )
        {
            yield return new WaitForEndOfFrame();
        }

        PpEffectCallback.Call( 0 );
    }

    //ハイライト用コールバックを登録する関数
    public void SetPpEffectCallback( System.Action<int> callback )
    {
        // Replaces any earlier callback. Coroutines already running read the field and use the new
        // callback for their final call.
        PpEffectCallback = callback;
    }

    //EPのセット
    public void SetEp( int evo, int cnt )
    {
        // A positive evo shows its number on the label with the unlit icon, and the slots are left
        // alone.
        if (evo > 0)
        {
            EpIcon.spriteName = "battle_icon_evo_off";
            EpLabel.gameObject.SetActive(true);

            EpLabel.text = evo.ToString();
        }
        else
        {
            // Otherwise the icon is lit when the player may evolve this turn, and the label is
            // hidden.
            if (_battleMgr.BattlePlayer.NowTurnEvol)
            {
                EpIcon.spriteName = "battle_icon_evo_on";
                EpLabel.gameObject.SetActive(false);
            }
            else
            {
                EpIcon.spriteName = "battle_icon_evo_off";
                EpLabel.gameObject.SetActive(false);
            }

            for (int i = 0; i < 3; ++i)
            {
                // Only slots that are present and active are updated. For cnt 2, slots 0 and 1 are
                // lit and slot 2 is dark. In the two-slot layout, slot 2 is inactive and skipped.
                if( EpList[i] != null && EpList[i].gameObject.activeSelf )
                {
                    if (i < cnt)
                    {
                        EpList[i].spriteName = "battle_icon_evo_on_mini";
                    }
                    else
                    {
                        EpList[i].spriteName = "battle_icon_evo_off_mini";
                    }
                }
            }

            // A count of 0 or less forces the unlit icon, overriding the NowTurnEvol choice above.
            if (cnt <= 0)
            {
                EpIcon.spriteName = "battle_icon_evo_off";
            }
        }
    }

    public VfxBase PlayIncreaseMaxEpAnimation( int oldMaxEp, int newMaxEp )
    {
        return InstantVfx.Create( () =>
        {
            // The returned effect restores the wide three-slot layout, reactivates slot 2 and
            // negates both x scales, undoing a flip made by ShowPpEp.
            this.EpPanel.spriteName = "battle_evo_base_01";
            this.EpIcon.transform.localPosition          = new Vector3( 9.6f, 58.0f, 0.0f );
            this.EpList[ 0 ].transform.localPosition     = new Vector3( -9.0f, -0.8f, 0.0f );
            this.EpList[ 1 ].transform.localPosition     = new Vector3( 9.5f, -0.8f, 0.0f );
            this.EpList[ 2 ].transform.localPosition     = new Vector3( 28.3f, -0.8f, 0.0f );
            this.EpList[ 2 ].gameObject.SetActive( true );
            this.EpPanel.transform.localScale = new Vector3( -this.EpPanel.transform.localScale.x, this.EpPanel.transform.localScale.y, this.EpPanel.transform.localScale.z );
            this.EpIcon.transform.localScale  = new Vector3( -this.EpIcon.transform.localScale.x, this.EpIcon.transform.localScale.y, this.EpIcon.transform.localScale.z );
        } );
    }

    public VfxBase PlayIncreaseUsableEpAnimation(int oldUsableEpAmount, int amountOfUsableEpGained, int maxEp)
    {
        return InstantVfx.Create(() =>
            {
                // Plays the gain effect on each newly usable slot. For old 1 and gained 2, slots 1
                // and 2 get it.
                for (int i = oldUsableEpAmount; i < oldUsableEpAmount + amountOfUsableEpGained; i++)
                {
                    GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_EP_5, EpList[i].transform.position);
                }
            });
    }

    public VfxBase PlayDecreaseUsableEpAnimation(int oldUsableEpAmount, int UsedEp)
    {
        return InstantVfx.Create(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_UI_EP_6);
                // The start index is clamped at 0. For old 2 and used 3, slots 0 and 1 play the
                // effect. The sound plays once either way.
                var removeEpStartIndex = Mathf.Max(oldUsableEpAmount - UsedEp, 0);
                var effectMgr = GameMgr.GetIns().GetEffectMgr();
                for (int i = removeEpStartIndex; i < oldUsableEpAmount; i++)
                {
                    effectMgr.Start(EffectMgr.EffectType.CMN_UI_EP_6, EpList[i].transform.position);
                }
            });
    }

    //色変え
    public void ChangeColor(Color color, float time)
    {
        // Only the status panel, the deck and grave labels and their icons are tinted. The PP and
        // EP panels keep their color.
        TweenColor.Begin(StatusPanel, time, color);
        TweenColor.Begin(DeckLabel.gameObject, time, color);
        TweenColor.Begin(GraveLabel.gameObject, time, color);
        TweenColor.Begin(DeckIconSprite.gameObject, time, color);
        TweenColor.Begin(GraveIconSprite.gameObject, time, color);
    }

    //クラス情報のRootのTransformを取得
    public Transform GetClassInfoAnchor()
    {
        // Returns null when there is no AnchorBL child.
        return gameObject.transform.Find("AnchorBL");
    }

    public GameObject GetPPPanel()
    {
        return PPPanel;
    }

    public GameObject GetEPIcon()
    {
        return EpIcon.gameObject;
    }
}
