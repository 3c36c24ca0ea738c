using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Plays on this screen a hand card the other side played, step by step as it was sent: the card
/// is set, its targets (or choice, or fusion ingredients) are chosen one by one, and the play
/// completes with them. Cards are named by index. The watching and replay kinds show more or
/// fewer of the steps.
/// </summary>
public class PlayHandCardReflection
{
    /// <summary>The choice cards picked for the card being played, and whether it evolves.</summary>
    public class CompleteChoiceData
    {
        public List<int> ChoiceIdList = new List<int>();
        public bool IsEvolve;
    }

    protected readonly BattleManagerBase _battleMgr;
    protected readonly OperateMgr _operateMgr;
    protected readonly NetworkBattleData _networkBattleData;
    /// <summary>The targets chosen so far for the card being played.</summary>
    protected readonly List<BattleCardBase> _selectedCards = new List<BattleCardBase>();
    /// <summary>The fusion ingredients chosen so far.</summary>
    protected readonly List<BattleCardBase> _fusionIngredients = new List<BattleCardBase>();
    /// <summary>The card whose targets are being chosen.</summary>
    protected BattleCardBase _actingCard;
    protected bool _isEvolveSelect;

    public CompleteChoiceData CompleteChoiceDataIns { get; set; }

    public PlayHandCardReflection(BattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleData networkBattleData)
    {
        _battleMgr = battleMgr;
        _operateMgr = operateMgr;
        _networkBattleData = networkBattleData;
        CompleteChoiceDataIns = new CompleteChoiceData();
    }

    protected BattleCardBase FindCard(int index, bool isPlayer)
    {
        return NetworkBattleGenericTool.GetIndexToCardBase(_battleMgr, _battleMgr.GetBattlePlayer(isPlayer), index);
    }

    #region play

    /// <summary>A card played with no target to choose: it is set and played.</summary>
    protected virtual void PlayMove(BattleCardBase playedCard, bool isPlayer = false, List<int> choiceId = null, bool isChoice = false)
    {
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.InitSetCard(playedCard, isPlayer, false));
        SendEcho(playedCard, NetworkBattleDefine.PlayActionType.PlayCard);
    }

    /// <summary>A card already set finishes its play with the targets it chose.</summary>
    protected virtual void PlayActionMove(BattleCardBase receivedCard, List<BattleCardBase> targetCards, bool isPlayer = false, List<int> choiceId = null)
    {
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.PlayCard(receivedCard, isPlayer, targetCards, false));
        SendEcho(receivedCard, NetworkBattleDefine.PlayActionType.PlayCard);
    }

    /// <summary>The other side is told the play was made here.</summary>
    protected virtual void SendEcho(BattleCardBase receivedCard, NetworkBattleDefine.PlayActionType actionType)
    {
        NetworkBattleManagerBase networkBattleMgr = _battleMgr as NetworkBattleManagerBase;
        if (networkBattleMgr != null && receivedCard != null)
        {
            networkBattleMgr.SendEcho(receivedCard.Index, actionType, false, false);
        }
    }

    #endregion

    #region choosing

    /// <summary>The skills of a card whose targets are chosen.</summary>
    protected IEnumerable<SkillBase> GetSelectSkills(BattleCardBase card)
    {
        return card == null ? Enumerable.Empty<SkillBase>() : card.GetSelectTypeSkill(false, false, true);
    }

    protected VfxBase CreateStartSelectVfx(BattleCardBase playedCard, bool isEvolve, bool isVfxSkip, SkillBase transformSkill)
    {
        _actingCard = playedCard;
        _isEvolveSelect = isEvolve;
        _selectedCards.Clear();
        return _operateMgr.StartSelectCard(playedCard, isEvolve);
    }

    protected VfxBase CreateStartChoiceSelectVfx(BattleCardBase playedCard, SkillBase skill, bool isEvolve, BattleCardBase transformCard)
    {
        _actingCard = playedCard;
        _isEvolveSelect = isEvolve;
        _selectedCards.Clear();
        CompleteChoiceDataIns = new CompleteChoiceData { IsEvolve = isEvolve };
        return _operateMgr.StartChoiceCard(transformCard ?? playedCard, isEvolve);
    }

    protected VfxBase CreateStartFusionSelectVfx(BattleCardBase playedCard)
    {
        _actingCard = playedCard;
        _fusionIngredients.Clear();
        return _operateMgr.StartFusionSelect(playedCard);
    }

    public virtual void StartSelect(int actingCardIndex, bool isPlayer = true)
    {
        BattleCardBase playedCard = FindCard(actingCardIndex, isPlayer);
        if (playedCard == null)
        {
            return;
        }
        SequentialVfxPlayer sequence = SequentialVfxPlayer.Create();
        sequence.Register(_operateMgr.InitSetCard(playedCard, isPlayer, true));
        sequence.Register(CreateStartSelectVfx(playedCard, false, false, playedCard.GetAccelerateOrCrystallizeTransformSkill()));
        _battleMgr.VfxMgr.RegisterSequentialVfx(sequence);
    }

    public virtual void StartChoiceSelect(int actingCardIndex, bool isPlayer = true)
    {
        BattleCardBase playedCard = FindCard(actingCardIndex, isPlayer);
        if (playedCard != null)
        {
            _battleMgr.VfxMgr.RegisterSequentialVfx(CreateStartChoiceSelectVfx(playedCard, GetSelectSkills(playedCard).FirstOrDefault(), false, null));
        }
    }

    public virtual void StartSelectFusion(int actingCardIndex, bool isPlayer = true)
    {
        BattleCardBase playedCard = FindCard(actingCardIndex, isPlayer);
        if (playedCard != null)
        {
            _battleMgr.VfxMgr.RegisterSequentialVfx(CreateStartFusionSelectVfx(playedCard));
        }
    }

    public virtual void SelectFusionIngredientCard(int cardIndex, bool isPlayer = true)
    {
        BattleCardBase ingredient = FindCard(cardIndex, isPlayer);
        if (ingredient != null && !_fusionIngredients.Contains(ingredient))
        {
            _fusionIngredients.Add(ingredient);
        }
    }

    /// <summary>The ingredients are chosen: the card is made from them.</summary>
    public virtual void CompleteSelectFusionIngredientCard(bool isPlayer)
    {
        if (_actingCard == null)
        {
            return;
        }
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.FusionCard(_actingCard, isPlayer, new List<BattleCardBase>(_fusionIngredients)));
        _fusionIngredients.Clear();
        _actingCard = null;
    }

    public virtual void CancelSelect(bool isPlayer = true)
    {
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.CancelSelect(_isEvolveSelect));
        _selectedCards.Clear();
        _fusionIngredients.Clear();
        _actingCard = null;
    }

    public virtual void CancelChoiceSelect(bool isPlayer = true)
    {
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.CancelChoice(_isEvolveSelect));
        CompleteChoiceDataIns = new CompleteChoiceData();
        _actingCard = null;
    }

    /// <summary>A target was chosen (on the chooser's own side when isSelfCard).</summary>
    public virtual void SelectCard(int selectedCardIndex, bool isSelfCard, bool isEvolve, bool isPlayer = true)
    {
        BattleCardBase target = FindCard(selectedCardIndex, isSelfCard ? isPlayer : !isPlayer);
        if (target == null)
        {
            return;
        }
        if (!_selectedCards.Contains(target))
        {
            _selectedCards.Add(target);
        }
        _battleMgr.VfxMgr.RegisterSequentialVfx(_operateMgr.SelectCard(target, isEvolve));
    }

    /// <summary>The last target was chosen: the card's play (or evolution) completes with its targets.</summary>
    public virtual void CompleteSelectCard(int selectedCardIndex, bool isSelfCard, bool isEvolve, bool isPlayer = true)
    {
        SelectCard(selectedCardIndex, isSelfCard, isEvolve, isPlayer);
        if (_actingCard == null)
        {
            return;
        }
        _battleMgr.VfxMgr.RegisterSequentialVfx(CreateAfterSelectVfx(_actingCard, null, isPlayer));
        _selectedCards.Clear();
        _actingCard = null;
    }

    public virtual void SelectChoiceCard(int selectedChoiceCardId, bool isEvolve = false, bool isPlayer = true, bool isComplete = false)
    {
        CompleteChoiceDataIns.IsEvolve = isEvolve;
        CompleteChoiceDataIns.ChoiceIdList.Add(selectedChoiceCardId);
        if (isComplete)
        {
            OverrideChoicecard(isPlayer);
        }
    }

    public virtual void CompleteChoiceCard(List<int> choiceIdList, bool isEvolveTargetSelect, bool isPlayer = true)
    {
        CompleteChoiceDataIns.ChoiceIdList = choiceIdList != null ? new List<int>(choiceIdList) : new List<int>();
        CompleteChoiceDataIns.IsEvolve = isEvolveTargetSelect;
        OverrideChoicecard(isPlayer);
    }

    /// <summary>The choice made is final: the card plays with it.</summary>
    public virtual void OverrideChoicecard(bool isPlayer)
    {
        if (_actingCard == null)
        {
            return;
        }
        _battleMgr.VfxMgr.RegisterSequentialVfx(CreateAfterSelectVfx(_actingCard, CompleteChoiceDataIns.ChoiceIdList, isPlayer));
        CompleteChoiceDataIns = new CompleteChoiceData();
        _actingCard = null;
    }

    /// <summary>How the card finishes once its targets are chosen: it evolves or plays with them.</summary>
    protected virtual VfxBase CreateAfterSelectVfx(BattleCardBase actingCard, List<int> selectedChoiceCardIds, bool isPlayer)
    {
        List<BattleCardBase> targets = new List<BattleCardBase>(_selectedCards);
        return _isEvolveSelect ? _operateMgr.EvolutionCard(actingCard, isPlayer, targets) : _operateMgr.PlayCard(actingCard, isPlayer, targets, false);
    }

    #endregion
}

/// <summary>
/// Plays on this screen what the other side did with a card on the field as it was sent: an
/// evolution whose targets are chosen one by one.
/// </summary>
public class InPlayCardReflection : PlayHandCardReflection
{
    public InPlayCardReflection(BattleManagerBase battleMgr, OperateMgr operateMgr, NetworkBattleData networkBattleData)
        : base(battleMgr, operateMgr, networkBattleData)
    {
    }

    /// <summary>An evolution whose targets are chosen starts (the card stays on the field).</summary>
    public override void StartSelect(int actingCardIndex, bool isPlayer = true)
    {
        BattleCardBase card = FindCard(actingCardIndex, isPlayer);
        if (card != null)
        {
            _operateMgr.BeforeEvolutionCard(card);
            _battleMgr.VfxMgr.RegisterSequentialVfx(CreateStartSelectVfx(card, true, false, null));
        }
    }
}
