using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Mulligan;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The battle manager's scene side: the containers cards and UI hang from, the camera, the touch
/// control, the detail panel and the side logs.
/// </summary>
public abstract partial class BattleManagerBase
{
    /// <summary>The card objects of a side's deck model.</summary>
    public class CardParameterListInfo
    {
        public List<GameObject> HolderCards { get; private set; }

        public CardParameterListInfo()
        {
            HolderCards = new List<GameObject>();
        }
    }

    private readonly CardParameterListInfo _playerDeckModel = new CardParameterListInfo();
    private readonly CardParameterListInfo _enemyDeckModel = new CardParameterListInfo();

    public CardParameterListInfo GetCardParameterListInfo(bool isPlayer)
    {
        return isPlayer ? _playerDeckModel : _enemyDeckModel;
    }

    protected BattleCamera _battleCamera;
    protected BackGroundBase _backGround;

    public BattleCamera BattleCamera { get { return _battleCamera; } }
    public BattleCamera Camera { get { return _battleCamera; } }
    public TouchControl TouchControl { get; protected set; }
    public Prediction Prediction { get; protected set; }
    public DetailMgr DetailMgr { get; protected set; }
    public PanelMgr PanelMgr { get; protected set; }
    public BattleUIContainer BattleUIContainer { get; protected set; }
    /// <summary>The battle scene's loader; the scene hands it over as the loading starts.</summary>
    public SBattleLoad SBattleLoad { get; set; }
    /// <summary>The battle's start screen (both players' panels); a realtime battle starts once it is ready.</summary>
    public BattleStartControl BattleStartControl { get; protected set; }
    public BattleResultUIController BattleResultControl { get; protected set; }
    public ArrowControl ArrowControl { get; protected set; }
    public ITurnPanelControl TurnPanelControl { get; protected set; }
    public SideLogControl PSideLogControl { get; protected set; }
    public SideLogControl ESideLogControl { get; protected set; }
    public SideLogControl ESelectSkillSideLogControl { get; protected set; }

    public GameObject CardHolder { get; protected set; }
    public GameObject ECardHolder { get; protected set; }
    public GameObject ChoiceCardHolder { get; protected set; }
    public GameObject PCardPlace { get; protected set; }
    public GameObject BtlContainer { get; protected set; }
    public GameObject BtlUIContainer { get; protected set; }
    public GameObject Battle3DContainer { get; protected set; }
    public GameObject CutInContainer { get; protected set; }
    public GameObject AlertDialogue { get; protected set; }
    public UILabel AlertDialogueLabel { get; protected set; }
    public GameObject MenuButtonObject { get; protected set; }
    public GameObject AttackArrowHead { get; protected set; }
    public UITweener SubUIOverLayBG { get; protected set; }

    public BattleControl GetBattleControl()
    {
        return GameMgr.GetIns().GetBattleCtrl();
    }

    /// <summary>
    /// Makes the card's object under its side's card holder; it stays hidden until drawn.
    /// </summary>
    protected GameObject CreateBaseCardGameObject(CardParameter cardParameter, bool isPlayer, int index)
    {
        // Without the battle scene's card holders there is nothing to show a card in: the card
        // has no object, and so no view.
        var holder = isPlayer ? CardHolder : ECardHolder;
        if (holder == null)
        {
            return null;
        }
        var cardObject = new GameObject("Card" + index);
        cardObject.transform.SetParent(holder.transform, false);
        cardObject.SetActive(false);
        return cardObject;
    }

    /// <summary>The card's object is named for its card, so that its view finds it.</summary>
    protected void SetupCardObjectMaterials(GameObject cardObject, BattleCardBase card)
    {
        if (cardObject == null || card == null || card.BaseParameter == null)
        {
            return;
        }
        cardObject.name = "Card" + card.Index + "_" + card.BaseParameter.CardId;
    }

    /// <summary>The field the battle is fought on: the one chosen for a battle against the computer.</summary>
    protected virtual int CreateBackgroundId()
    {
        return GameMgr.GetIns().GetDataMgr().GetSoroPlay3DFieldID();
    }

    /// <summary>
    /// Makes the result screen of the prefab under the battle view, once; false when there is no
    /// battle view or prefab, or the screen is already made.
    /// </summary>
    protected bool CreateBattleResultControl(string path)
    {
        UIBase view = UIManager.GetInstance() != null ? UIManager.GetInstance().GetUIBase(UIManager.ViewScene.Battle) : null;
        PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
        UnityEngine.GameObject prefab = view != null && BattleResultControl == null ? prefabMgr.Get(path) : null;
        if (prefab == null)
        {
            return false;
        }
        BattleResultControl = prefabMgr.CloneObjectToParent(prefab, view.gameObject).GetComponent<BattleResultUIController>();
        return true;
    }

    /// <summary>
    /// Makes the battle's start screen under the battle view and sets it up with the scene's
    /// loader; a new battle against a player waits for it to be ready.
    /// </summary>
    public void SetupBattleStartControl(SBattleLoad battleLoad)
    {
        PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
        BattleStartControl = prefabMgr.CloneObjectToParent(prefabMgr.Get(BattlePrefabs.BATTLE_START_PATH), battleLoad.gameObject).GetComponent<BattleStartControl>();
        BattleStartControl.SetUp(battleLoad);
    }

    /// <summary>
    /// Takes the battle scene's objects from its loader as the loading starts: the camera with the
    /// cut-in camera over it, the battle's own UI root, its menu button and its card detail panels
    /// (drawn by the UI's camera), and the log's window made under the UI root; a tutorial's result
    /// screen.
    /// </summary>
    public void SetSceneObjects(SBattleLoad battleLoad)
    {
        SBattleLoad = battleLoad;
        _battleCamera = new BattleCamera(battleLoad.m_BattleCamera) { m_CutInCamera = battleLoad.m_CutInCamera };
        BattleUIContainer = battleLoad.m_BattleUIContainer;
        MenuButtonObject = battleLoad.m_MenuButton;
        // the view is kept from battle to battle: its buttons' control takes this one
        BattleUIContainer.ButtonControl.Start();
        // the battle's log is kept in a window of this battle's own, under its UI root
        PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
        BattleLogManager.GetInstance()._logWindow = prefabMgr.CloneObjectToParent(prefabMgr.Get(BattlePrefabs.BATTLE_LOG_WINDOW_PATH), BattleUIContainer.gameObject).GetComponent<BattleLogWindow>();
        DetailMgr = new DetailMgr(UIManager.GetInstance().getCamera(), battleLoad.m_DetailPanel, battleLoad.m_SubDetailPanel, null, null, null);
        if (this is Wizard.Battle.Tutorial.TutorialBattleMgrBase)
        {
            // a tutorial's result screen comes with its view: its script waits for the result's end
            CreateBattleResultControl(BattleResultUIController.BattleResultObjectPass);
        }
    }

    /// <summary>Loads what the opponent's side shows; the effect ends when it is ready.</summary>
    public virtual VfxBase LoadOpponentObjects()
    {
        return BattleEnemy.Class != null ? BattleEnemy.Class.LoadResource() : NullVfx.GetInstance();
    }

    public virtual IInnerOptionsBuilder CreateEnemyInnerOptionsBuilder()
    {
        return new EnemyAIInnerOptionsBuilder();
    }

    public virtual void SetupEnemyAI()
    {
    }

    public virtual void SetBattleMenuBtnVisibility()
    {
        if (MenuButtonObject != null)
        {
            MenuButtonObject.SetActive(true);
        }
    }

    /// <summary>The evolve confirmation opens for a card that may evolve now.</summary>
    public bool CanOpenEvolutionConfirmation(BattleCardBase card)
    {
        return card != null && card.CanEvolution(false, true) && !IsStopOperate;
    }

    /// <summary>
    /// Makes the card a transform skill turns the given card into, for the player to see before
    /// choosing.
    /// </summary>
    public BattleCardBase CreateTransformCardRegisterVfx(BattleCardBase card, int transformId, bool isPlayer, SkillBase skill = null)
    {
        var created = CreateBattleCardWithGameObject(new CardCreateInfo(transformId, isPlayer, false, NetworkBattleDefine.NetworkCardPlaceState.None, false, skill), new IndexInfo(-1), -1, true);
        created.Value.TransformBaseCard = card;
        return created.Value;
    }

    /// <summary>Destroys the scene objects the battle made; the scene's frames no longer reach this manager.</summary>
    public virtual void DisposeBattleGameObj()
    {
        if (SBattleLoad != null && SBattleLoad.GetComponent<UnityEventAgent>() != null)
        {
            Object.Destroy(SBattleLoad.GetComponent<UnityEventAgent>());
        }
        foreach (var holder in new[] { CardHolder, ECardHolder, ChoiceCardHolder, BtlContainer, BtlUIContainer, Battle3DContainer, CutInContainer })
        {
            if (holder != null)
            {
                Object.Destroy(holder);
            }
        }
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
