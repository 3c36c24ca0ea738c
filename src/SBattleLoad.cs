using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the battle scene: the opponent's assets, the cards of the decks, the turn end button,
/// then starts the battle. The battle may end only once loading has finished.
/// </summary>
public class SBattleLoad : MonoBehaviour
{
    /// <summary>The frame materials, by the name the card views use.</summary>
    public class CardFrameMaterialHolder : Wizard.Battle.Load.CardFrameMaterialHolder
    {
    }

    /// <summary>A card of the deck model at each side's deck place.</summary>
    public GameObject m_DeckCardTemplate;
    public GameObject m_TurnEndBtnUI;
    /// <summary>The battle menu's button.</summary>
    public GameObject m_MenuButton;
    /// <summary>The card detail panel, and the sub panel beside it.</summary>
    public DetailPanelControl m_DetailPanel;
    public DetailPanelControl m_SubDetailPanel;
    /// <summary>The icon a leader's life is shown in, cloned for each side.</summary>
    public GameObject LifePoolIcon;
    /// <summary>The camera that looks at the battle field, and the one that shows cut-ins over it.</summary>
    public Camera m_BattleCamera;
    public Camera m_CutInCamera;
    /// <summary>The battle's own UI root.</summary>
    public BattleUIContainer m_BattleUIContainer;

    /// <summary>True once everything the battle shows has loaded.</summary>
    public bool isLoadEnd { get; private set; }

    /// <summary>Raised once WaitCallBack has seen the loading end.</summary>
    public event Action OnEndWaitCallBack;

    private void Awake()
    {
        isLoadEnd = false;
    }

    private bool _isLoadStarted;
    private bool _isStarted;
    /// <summary>The battle manager the load was started for.</summary>
    private BattleManagerBase _loadedFor;

    /// <summary>
    /// Starts loading the battle once: the scene's loader and objects are handed to the battle manager, the
    /// battle runs each frame from now on, and its first phase makes and loads both sides.
    /// </summary>
    private void StartLoad()
    {
        if (_isLoadStarted)
        {
            return;
        }
        _isLoadStarted = true;
        var battleMgr = BattleManagerBase.GetIns();
        _loadedFor = battleMgr;
        if (battleMgr != null)
        {
            battleMgr.SetSceneObjects(this);
            var agent = GetComponent<UnityEventAgent>();
            if (agent == null)
            {
                agent = gameObject.AddComponent<UnityEventAgent>();
            }
            agent.SetBattleMgr(battleMgr);
        }
        StartCoroutine(LoadBattle());
    }

    private IEnumerator LoadBattle()
    {
        var battleMgr = BattleManagerBase.GetIns();
        if (battleMgr != null)
        {
            var phase = battleMgr.PhaseCreator.CreateFirstPhase();
            battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.ChangePhase(phase));
            while (!battleMgr.VfxMgr.IsEnd)
            {
                yield return null;
            }
            // the start screen of a battle against a player, which the matching waits for
            if (GameMgr.GetIns().IsNetworkBattle)
            {
                battleMgr.SetupBattleStartControl(this);
            }
        }
        isLoadEnd = true;
    }

    /// <summary>Starts the battle once it is loaded: the opening begins.</summary>
    public void StartBattleScene()
    {
        if (_isStarted)
        {
            return;
        }
        _isStarted = true;
        StartLoad();
        StartCoroutine(StartWhenLoaded());
    }

    private IEnumerator StartWhenLoaded()
    {
        while (!isLoadEnd)
        {
            yield return null;
        }
        var battleControl = GameMgr.GetIns().GetBattleCtrl();
        if (battleControl != null)
        {
            battleControl.Init();
        }
    }

    /// <summary>
    /// Loads the battle and, once loaded, tells whoever waits for it. A new battle then starts;
    /// a resumed one is started by its recovery, once it has what it needs; a new one against a
    /// player tells the server it has loaded, and is started by the matching once the server
    /// has started it (BattleStart).
    /// </summary>
    public void WaitCallBack()
    {
        // the battle view is kept for the next battle, whose new manager is loaded and started anew
        if (_isLoadStarted && _loadedFor != BattleManagerBase.GetIns())
        {
            _isLoadStarted = false;
            _isStarted = false;
            isLoadEnd = false;
        }
        StartLoad();
        StartCoroutine(WaitLoadEnd());
    }

    private IEnumerator WaitLoadEnd()
    {
        while (!isLoadEnd)
        {
            yield return null;
        }
        // the battle view is ready: the change to it ends (and the fade opens)
        UIManager.GetInstance().OnReadyViewScene();
        OnEndWaitCallBack?.Invoke();
        var battleMgr = BattleManagerBase.GetIns();
        var gameMgr = GameMgr.GetIns();
        if (battleMgr is NetworkBattleManagerBase && !battleMgr.IsRecovery && !gameMgr.IsAINetwork && !gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle)
        {
            ((NetworkBattleManagerBase)battleMgr).NetworkSender.SendLoaded();
        }
        else if (battleMgr != null && !battleMgr.IsRecovery)
        {
            // a watched or replayed battle starts a frame later: its watcher, which waits for the
            // load's end, follows the opening from its start
            if (gameMgr.IsWatchBattle || gameMgr.IsReplayBattle)
            {
                yield return null;
            }
            // a room's watched battle is started by its watch once the server let it in (Matching_RoomWatch.GotoBattle)
            if (gameMgr.IsWatchBattle && !gameMgr.IsReplayBattle)
            {
                yield break;
            }
            StartBattleScene();
        }
    }

    /// <summary>Loads what the opponent's side shows, then runs onLoaded.</summary>
    public void LoadOpponentAssets(Action onLoaded)
    {
        StartCoroutine(LoadOpponent(onLoaded));
    }

    private IEnumerator LoadOpponent(Action onLoaded)
    {
        var battleMgr = BattleManagerBase.GetIns();
        if (battleMgr != null)
        {
            var vfx = battleMgr.LoadOpponentObjects();
            battleMgr.VfxMgr.RegisterSequentialVfx(vfx);
            while (!vfx.IsEnd)
            {
                yield return null;
            }
        }
        onLoaded?.Invoke();
    }

    /// <summary>Puts more cards on a side's deck model, as a skill adds cards to the deck.</summary>
    public void AddDeckCards(int count, bool isPlayer)
    {
        var battleMgr = BattleManagerBase.GetIns();
        var info = battleMgr.GetCardParameterListInfo(isPlayer);
        var holder = isPlayer ? battleMgr.CardHolder : battleMgr.ECardHolder;
        for (int i = 0; i < count; i++)
        {
            var card = m_DeckCardTemplate != null ? Instantiate(m_DeckCardTemplate) : new GameObject("DeckCard");
            if (holder != null)
            {
                card.transform.SetParent(holder.transform, false);
            }
            card.SetActive(true);
            info.HolderCards.Add(card);
        }
    }
}
