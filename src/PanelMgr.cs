/*
 * Shows, places and hides the single battle alert dialogue held by BattleManagerBase, and works
 * out which alert a touched card or a refused attack should raise. ShowAlert picks a label width
 * and whether to animate. InfoAlertDialogueAction then picks position, scale, draw depth and
 * whether the alert closes itself. DialogueReposition applies these to the NGUI objects and
 * restarts the auto-close coroutine. The shared fields work as follows: _currentAlertType lets
 * Hide close only a matching alert, _currentText skips repeated messages, and _notHideAndNotCreate
 * pins the disconnect alert so that new alerts and hides are ignored until OffNotHideAndNotCreate.
 * Awake must run before any show or hide, since both go through the manager it stores.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class PanelMgr : MonoBehaviour {
    /// <summary>
    /// Seconds an auto-closing alert stays up before AutoStopAlertDialogueCoroutine hides it.
    /// </summary>
    private const float AUTOSTOP_SEC_MAX = 3f;

    /// <summary>
    /// Seconds elapsed on the current auto-close timer. AutoStopAlertDialogue resets it to zero,
    /// and the coroutine adds each frame's delta to it.
    /// </summary>
    private float _autoStopSec;

    /// <summary>
    /// Handle of the running auto-close coroutine, kept so that a new alert can stop the old timer
    /// before that timer hides the new message.
    /// </summary>
    private Coroutine _autoStopCoroutine;

    private BattleManagerBase _battleMgr;

    private const float SIZE_NORMAL = 1;
    private const float SIZE_SMALL = 0.5F;
    private const int DEPTH_NORMAL = 42;
    private const int DEPTH_CHOICE = 30;
    private const float SELECT_POSITION_Y = 0.52f;
    private const float SELECT_OVER_POSITION_Y = 0.77f;
		private const float SELECT_CHOICE_Y = 0.65F;
    /// <summary>
    /// Pin flag: while true, InfoAlertDialogueAction drops new alerts and AlertActionFalse does
    /// nothing. DialogueReposition sets it from its last argument on every call, and
    /// OffNotHideAndNotCreate clears it.
    /// </summary>
    private bool _notHideAndNotCreate;
    /// <summary>
    /// Alert type last accepted by InfoAlertDialogueAction, reset to None by AlertActionFalse. Hide
    /// compares against it, and the EmoteLimit guard reads it.
    /// </summary>
    private BattleAlertType _currentAlertType = BattleAlertType.None;

    private void Awake()
    {
        // Cached because DialogueReposition, AlertActionFalse and the coroutine all reach the
        // dialogue object through this manager.
        this._battleMgr = BattleManagerBase.GetIns();
    }

    /// <summary>
    /// Every reason an alert can be raised. None is what the card checks return when no alert
    /// applies, and ShowAlert rejects it.
    /// </summary>
    public enum BattleAlertType
    {
        CannotPlay,
        InPlayIsFull,
        NotEnoughPp,
        NoInPlayTarget,
        NotPassCondition,
        GuardExisted,
        EvoButDrunk,
        CannotAttackNotHasGuard,
        CannotAttackClass,
        CannotAttackAmulet,
        CannotAttackTarget,
        AlreadyAttackedThisTurn,
        CannotAttackOnSameTurn,
        CannotAttackGeneric,
        EmoteLimit,
        ContainRandomElement,
        NoSelectedEvolutionTarget,
        NoSelectedEmotionIcon,
        SelectedEmotionIcon,
        SelectTargetCard,
        SelectTargetCardOver,
        SelectChoiceCard,
        ElfInfomation,
        RoyalInfomation,
        WitchInfomation,
        DragonInfomationNotAwake,
        DragonInfomationAwake,
        VampireInfomationNotRevenge,
        VampireInfomationRevenge,
        NecromanceInfomation,
        BishopInfomation,
        DisconnectInfomation,
        DisconnectInfomationMulligan,
        SKILL_ONLY_OUR_CARDS_4,
        SKILL_ONLY_OUR_CARDS_5,
        SelectFusionCards3,
        SelectFusionCards4,
        None
    }

    /// <summary>
    /// パネルの表示
    /// </summary>
    public void InfoAlertDialogueAction(BattleAlertType AlertType, int PanelWidth, bool anim, bool isClass, string text)
    {
        //下記が優先で表示される為、いっぱい押されてしまいモーションが終わらず表示を消すことができないため
        //ここで弾く
        if (this._currentAlertType == BattleAlertType.EmoteLimit)
        {
          // Only the two emote-icon alerts are dropped; any other type still replaces the
          // EmoteLimit alert.
          if (AlertType == BattleAlertType.NoSelectedEmotionIcon || AlertType == BattleAlertType.SelectedEmotionIcon)
          {
            return;
          }
        }

        // A pinned alert blocks every new alert. This check comes before _currentAlertType is
        // overwritten, so Hide still sees the pinned type.
        if (this._notHideAndNotCreate)
        {
            return;
        }
        // Stored even when DialogueReposition later returns early for repeated text, so Hide then
        // matches this newer type.
        this._currentAlertType = AlertType;
        switch (AlertType)
        {

            case BattleAlertType.CannotPlay:
            case BattleAlertType.InPlayIsFull:
            case BattleAlertType.NotEnoughPp:
            case BattleAlertType.NoInPlayTarget:
            case BattleAlertType.NotPassCondition:
            case BattleAlertType.EvoButDrunk:
            case BattleAlertType.AlreadyAttackedThisTurn:
            case BattleAlertType.CannotAttackOnSameTurn:
            case BattleAlertType.CannotAttackGeneric:
            case BattleAlertType.EmoteLimit:
            case BattleAlertType.ElfInfomation:
            case BattleAlertType.RoyalInfomation:
            case BattleAlertType.WitchInfomation:
            case BattleAlertType.DragonInfomationNotAwake:
            case BattleAlertType.DragonInfomationAwake:
            case BattleAlertType.VampireInfomationNotRevenge:
            case BattleAlertType.VampireInfomationRevenge:
            case BattleAlertType.NecromanceInfomation:
            case BattleAlertType.BishopInfomation:
                // Fixed text from GetAlertTypeToText, at the origin, full size, closing itself
                // after the timer or on input.
                this.DialogueReposition(0, 0, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, true, SIZE_NORMAL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.ContainRandomElement:
            case BattleAlertType.NoSelectedEmotionIcon:
                // Half size and not auto-closing: these stay up until Hide, AlertActionFalse or
                // another alert replaces them.
                this.DialogueReposition(0, 0, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.NoSelectedEvolutionTarget:
                this.DialogueReposition(0, 0.15f, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.SelectedEmotionIcon:
                // Uses the caller's text and never animates. GetAlertTypeToText has no entry for
                // this type and would return only its fallback string.
                this.DialogueReposition(0, 0, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.SelectTargetCard:
                // Caller's text raised to y 0.52; SelectTargetCardOver uses 0.77 and
                // SelectChoiceCard uses 0.65.
                this.DialogueReposition(0, PanelMgr.SELECT_POSITION_Y, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.SelectTargetCardOver:
                this.DialogueReposition(0, PanelMgr.SELECT_OVER_POSITION_Y, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.SelectChoiceCard:
                // Depth 30 instead of the 42 shared by all other alerts puts this panel lower in
                // NGUI's draw order.
                this.DialogueReposition(0, PanelMgr.SELECT_CHOICE_Y, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_CHOICE);
                break;

            // The caller's text, above a row of up to four selectable cards or of more.
            case BattleAlertType.SKILL_ONLY_OUR_CARDS_4:
            case BattleAlertType.SelectFusionCards3:
                this.DialogueReposition(0, PanelMgr.SELECT_POSITION_Y, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.SKILL_ONLY_OUR_CARDS_5:
            case BattleAlertType.SelectFusionCards4:
                this.DialogueReposition(0, PanelMgr.SELECT_OVER_POSITION_Y, text, 0, PanelWidth, false, false, SIZE_SMALL, PanelMgr.DEPTH_NORMAL);
                break;

            case BattleAlertType.GuardExisted:
            case BattleAlertType.CannotAttackNotHasGuard:
            case BattleAlertType.CannotAttackClass:
            case BattleAlertType.CannotAttackAmulet:
            case BattleAlertType.CannotAttackTarget:
                // isClass chooses between (-0.8, 0.8) and (0.01, 0.58) as the dialogue position
                // for these guard and attack alerts.
                if (isClass)
                {
                    DialogueReposition(-0.8f, 0.8f, GetAlertTypeToText(AlertType), 0, PanelWidth, anim, true, SIZE_NORMAL, DEPTH_NORMAL);
                    // Runs after DialogueReposition, including when that call returned early for
                    // repeated text, so this width of 400 is applied last.
                    _battleMgr.AlertDialogueLabel.width = 400;
                }
                else
                {
                    DialogueReposition(0.01f, 0.58f, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, true, SIZE_NORMAL, PanelMgr.DEPTH_NORMAL);
                }

                break;
            case  BattleAlertType.DisconnectInfomation:
                // The only call that passes true for the pin flag. The disconnect alert then
                // ignores new alerts and hides until OffNotHideAndNotCreate, and it does not
                // auto-close.
                this.DialogueReposition(0, 0, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, false, SIZE_NORMAL, PanelMgr.DEPTH_NORMAL, true);
                break;
            case BattleAlertType.DisconnectInfomationMulligan:
                // Same text and placement as DisconnectInfomation but not pinned, so later alerts
                // and hides still act on it.
                this.DialogueReposition(0, 0, PanelMgr.GetAlertTypeToText(AlertType), 0, PanelWidth, anim, false, SIZE_NORMAL, PanelMgr.DEPTH_NORMAL);
                break;
        }
    }

    /// <summary>
    /// Maps an alert type to its system text by key. CannotAttackNotHasGuard and CannotAttackClass
    /// share one key, as do the two disconnect types. Types shown with caller text, and None, fall
    /// through to the default string.
    /// </summary>
    public static string GetAlertTypeToText(BattleAlertType AlertType)
    {
        var system = Wizard.Data.SystemText;
        switch (AlertType)
        {
            case BattleAlertType.CannotPlay:
                return system.Get("Battle_0153");
            case BattleAlertType.InPlayIsFull:
                return system.Get("Battle_0154");
            case BattleAlertType.NotEnoughPp:
                return system.Get("Battle_0155");
            case BattleAlertType.GuardExisted:
                return system.Get("Battle_0156");
            case BattleAlertType.NoInPlayTarget:
                return system.Get("Battle_0157");
            case BattleAlertType.NotPassCondition:
                return system.Get("Battle_0170");
            case BattleAlertType.AlreadyAttackedThisTurn:
                return system.Get("Battle_0166");
            case BattleAlertType.CannotAttackOnSameTurn:
                return system.Get("Battle_0167");
            case BattleAlertType.CannotAttackGeneric:
                return system.Get("Battle_0168");
            case BattleAlertType.CannotAttackNotHasGuard:
            case BattleAlertType.CannotAttackClass:
                return system.Get("Battle_0159");
            case BattleAlertType.EvoButDrunk:
                return system.Get("Battle_0160");
            case BattleAlertType.CannotAttackAmulet:
                return system.Get("Battle_0169");
            case BattleAlertType.CannotAttackTarget:
                return system.Get("Battle_0162");
            case BattleAlertType.EmoteLimit:
                return system.Get("Battle_0165");
            case BattleAlertType.ElfInfomation:
                return system.Get("Battle_0452");
            case BattleAlertType.RoyalInfomation:
                return system.Get("Battle_0453");
            case BattleAlertType.WitchInfomation:
                return system.Get("Battle_0454");
            case BattleAlertType.DragonInfomationNotAwake:
                return system.Get("Battle_0455");
            case BattleAlertType.DragonInfomationAwake:
                return system.Get("Battle_0456");
            case BattleAlertType.VampireInfomationNotRevenge:
                return system.Get("Battle_0457");
            case BattleAlertType.VampireInfomationRevenge:
                return system.Get("Battle_0458");
            case BattleAlertType.NecromanceInfomation:
                return system.Get("Battle_0459");
            case BattleAlertType.BishopInfomation:
                return system.Get("Battle_0460");
            case BattleAlertType.ContainRandomElement:
                return system.Get("Battle_0449");
            case BattleAlertType.NoSelectedEvolutionTarget:
                return system.Get("Battle_0447");
            case BattleAlertType.NoSelectedEmotionIcon:
                return system.Get("Battle_0448");
            case BattleAlertType.DisconnectInfomation:
            case BattleAlertType.DisconnectInfomationMulligan:
                return system.Get("Battle_0492");
            default:
                return "error not text";
        }
    }

    /// <summary>
    /// メッセージウィンドウ生成
    /// </summary>
    private void DialogueReposition(float PanelX, float PanelY, string txt, int spacing, int PanelWidth, bool anim, bool isAutoStop = true, float size = 1, int depth = 42, bool notHideAndCreate = false)
    {
        this._notHideAndNotCreate = notHideAndCreate;
        // The same text shown twice in a row changes nothing but the pin flag: the slide-in is not
        // replayed and the auto-hide timer is not restarted, so it still closes on the first timer.
        // Hiding clears the stored text, so the message can show again after that.
        if(this._currentText == txt)
        {
            return;
        }
        this._currentText = txt;
        // Text, spacing and width go to the first NGUI label; the slide and scale animation go to
        // the first sprite.
        var Nguiobj = this._battleMgr.AlertDialogue.GetComponent<NguiObjs>();
        var label = Nguiobj.labels[0];
        label.text = txt;
        label.spacingX = spacing;
        label.width = PanelWidth;
        label.fontSize = size == SIZE_NORMAL ? 32 : PanelMgr.DEPTH_NORMAL;
        Nguiobj.gameObject.SetActive(true);
        // Placed at the target first; the animated branch below then moves it 0.2 to the left as
        // the slide's start point.
        Nguiobj.transform.position = new Vector3(PanelX, PanelY, 0);
        Nguiobj.transform.localScale = new Vector3(size, size, 1);
        // Depth is set only if a UIPanel exists under the dialogue; otherwise that panel keeps its
        // previous depth.
        UIPanel panel = Nguiobj.transform.GetComponentInChildren<UIPanel>();
        if (panel != null)
        {
            panel.depth = depth;
        }
        if (anim)
        {
            // Starts 0.2 to the left and eases to (PanelX, PanelY) over 0.2 s, so an alert at x 0
            // slides in from -0.2.
            Nguiobj.transform.position = new Vector3(PanelX - 0.2f, PanelY, 0);
            iTween.MoveTo(Nguiobj.gameObject, iTween.Hash("x", PanelX, "y", PanelY, "time", 0.2f, "easetype", iTween.EaseType.easeOutExpo));
            // Any earlier scale tween still on the sprite is removed at once, before ScaleTo
            // attaches a new one, so two tweens never drive the same scale.
            var tw = Nguiobj.sprites[0].GetComponent<iTween>();
            if (tw != null)
                DestroyImmediate(tw);
            // Starts at double height and springs back to unit scale over 0.3 s.
            Nguiobj.sprites[0].transform.localScale = new Vector3(1f, 2f, 1f);
            iTween.ScaleTo(Nguiobj.sprites[0].gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));
        }
        else
        {
            Nguiobj.transform.position = new Vector3(PanelX, PanelY, 0);
            Nguiobj.sprites[0].transform.localScale = new Vector3(1, 1, 1);
        }
        // Forces NGUI to rebuild the label with the new text and settings.
        label.MarkAsChanged();

        // Auto-closing alerts restart the timer. Other alerts stop any timer left running from an
        // earlier alert, so that timer cannot hide this one.
        if (isAutoStop)
        {
            this.AutoStopAlertDialogue();
        }
        else if (this._autoStopCoroutine != null)
        {
            StopCoroutine(this._autoStopCoroutine);
            this._autoStopCoroutine = null;
        }
        
    }

    /// <summary>
    /// パネルを非表示
    /// </summary>
    public void AlertActionFalse()
    {
        // While pinned, every hide is ignored, including those from Hide and from the auto-close
        // coroutine.
        if(this._notHideAndNotCreate)
        {
            return;
        }
        // Stops tweens on the dialogue and on its children (the true argument), so a slide or
        // scale does not keep running on the hidden object.
        iTween.Stop(_battleMgr.AlertDialogue, true);
        _battleMgr.AlertDialogue.SetActive(false);
        // After this reset, a later Hide call for the old type does nothing.
        this._currentAlertType = BattleAlertType.None;
        this._currentText = "";
    }

    /// <summary>
    /// Clears the pin set by the disconnect alert but does not hide the dialogue; a following
    /// AlertActionFalse or Hide is needed to close it.
    /// </summary>
    public void OffNotHideAndNotCreate()
    {
        this._notHideAndNotCreate = false;
    }

    /// <summary>
    /// Closes the dialogue only if the given type is the one last accepted, so one caller cannot
    /// close another caller's alert.
    /// </summary>
    public void Hide(BattleAlertType alertType)
    {
        if(this._currentAlertType == alertType)
        {
            this.AlertActionFalse();
        }
    }

    /// <summary>
    /// Text last applied by DialogueReposition; set to empty after a hide.
    /// </summary>
    private string _currentText = "";

    /// <summary>
    /// Resets the elapsed time before restarting, so each new alert gets the full three seconds.
    /// The old coroutine is stopped first because both coroutines would share _autoStopSec.
    /// </summary>
    private void AutoStopAlertDialogue()
    {
        this._autoStopSec = 0;
        if(this._autoStopCoroutine != null)
        {
            StopCoroutine(this._autoStopCoroutine);
            this._autoStopCoroutine = null;
        }
        this._autoStopCoroutine = this.StartCoroutine(this.AutoStopAlertDialogueCoroutine());
    }

    private IEnumerator AutoStopAlertDialogueCoroutine()
    {
        // The loop also ends by itself once the dialogue is made inactive elsewhere.
        while (this._battleMgr.AlertDialogue.activeSelf)
        {
            // Unless UseCustomMouse is set, a press closes the alert early; with it set, only the
            // timer closes the alert.
            if(!BattleManagerBase.UseCustomMouse && GameMgr.GetIns().GetInputMgr().IsDown())
            {
                this.AlertActionFalse();
                break;
            }

            // Example: with frames of 0.016 s, the total reaches 3 after 188 frames, and the
            // dialogue is hidden.
            this._autoStopSec += Time.deltaTime;
            if (this._autoStopSec >= AUTOSTOP_SEC_MAX)
            {
                this.AlertActionFalse();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Gives the reason an attack by this card is refused. Rules are checked in order, and the
    /// first one that applies wins. The result is None when it is not the card's own turn.
    /// </summary>
    public static BattleAlertType GetCannotAttackAlertType(BattleCardBase attackCard)
    {
        if (!attackCard.IsSelfTurn)
        {
            return BattleAlertType.None;
        }
        if (!attackCard.IsUnit)
        {
            return BattleAlertType.CannotAttackGeneric;
        }
        // Zero or a negative count both mean the card has no attacks left.
        if (attackCard.AttackableCount <= 0)
        {
            return BattleAlertType.AlreadyAttackedThisTurn;
        }
        if (attackCard.IsSummonDrunkenness)
        {
            return BattleAlertType.CannotAttackOnSameTurn;
        }
        // A card whose own attack conditions are not met raises no alert. Only a card that passes
        // them but still cannot attack gets the generic alert.
        if (!attackCard.AreCanAttackConditionsFulfilled)
        {
            return BattleAlertType.None;
        }
        return BattleAlertType.CannotAttackGeneric;
    }

    public void ShowAlert(BattleAlertType AlertType, bool isClass, string text = null)
    {
        // The widths are used as given; SMALL_WIDTH is the larger of the two.
        const int NORMAL_WIDTH = 600;
        const int SMALL_WIDTH = 800;

        // && binds before ||, so in a watched battle only SelectChoiceCard passes, and None is
        // dropped in every battle.
        if (GameMgr.GetIns().IsWatchBattle && (AlertType != BattleAlertType.SelectChoiceCard) || AlertType == BattleAlertType.None)
        {
            return;
        }
        // Types not listed below keep width 0 and anim true; this includes the four card-count
        // selection types.
        int width = 0;
        bool anim = true;
        switch (AlertType)
        {
            case BattleAlertType.EvoButDrunk:
            case BattleAlertType.CannotAttackClass:
            case BattleAlertType.DisconnectInfomation:
            case BattleAlertType.DisconnectInfomationMulligan:
                width = SMALL_WIDTH;
                break;

            case BattleAlertType.NotEnoughPp:
            case BattleAlertType.GuardExisted:
            case BattleAlertType.CannotAttackNotHasGuard:
            case BattleAlertType.CannotAttackAmulet:
            case BattleAlertType.CannotAttackTarget:
            case BattleAlertType.AlreadyAttackedThisTurn:
            case BattleAlertType.CannotAttackOnSameTurn:
            case BattleAlertType.CannotAttackGeneric:
                width = NORMAL_WIDTH;
                break;

            case BattleAlertType.CannotPlay:
            case BattleAlertType.NoInPlayTarget:
            case BattleAlertType.NotPassCondition:
            case BattleAlertType.SelectedEmotionIcon:
                width = SMALL_WIDTH;
                break;

            case BattleAlertType.InPlayIsFull:
                width = 700;
                anim = false;
                break;

            case BattleAlertType.SelectTargetCard:
            case BattleAlertType.SelectTargetCardOver:
            case BattleAlertType.SelectChoiceCard:
                // 2 × 600 − 300 = 900 for the caller-text selection prompts, shown without
                // animation.
                width = NORMAL_WIDTH * 2 - 300;
                anim = false;
                break;

            case BattleAlertType.EmoteLimit:
            case BattleAlertType.ContainRandomElement:
            case BattleAlertType.NoSelectedEvolutionTarget:
            case BattleAlertType.NoSelectedEmotionIcon:
            case BattleAlertType.ElfInfomation:
            case BattleAlertType.RoyalInfomation:
            case BattleAlertType.WitchInfomation:
            case BattleAlertType.DragonInfomationNotAwake:
            case BattleAlertType.DragonInfomationAwake:
            case BattleAlertType.VampireInfomationNotRevenge:
            case BattleAlertType.VampireInfomationRevenge:
            case BattleAlertType.NecromanceInfomation:
            case BattleAlertType.BishopInfomation:
                // 2 × 600 − 200 = 1000.
                width = NORMAL_WIDTH * 2 - 200;
                break;
        }
        this.InfoAlertDialogueAction(AlertType, width, anim, isClass, text);
    }

    /// <summary>
    /// Picks the first reason a touched card cannot be played, shows it, and returns true when one
    /// was found. It returns false for None, which ShowAlert then drops.
    /// </summary>
    public bool ShowAlertTouchCard(ref BattleCardBase hitCard, ref BattleManagerBase battleMgr)
    {
        var alertType = BattleAlertType.None;
        var isClass = true;
        int playerPp = this._battleMgr.BattlePlayer.Pp;
        // isMutationPlayPp and type together decide which branch below applies to this card at the
        // player's current PP.
        var isMutationPlayPp = hitCard.IsMutationPlayPp(playerPp);
        var type = hitCard.GetTypeAccelerateOrCrystallize();
        // Spells, and cards whose ACCELERATE mode is usable at this PP, are checked here. Short PP
        // is reported only when that mode is not usable.
        if (hitCard.IsSpell ||( isMutationPlayPp && type == BattleCardBase.MUTATION_TYPE.ACCELERATE))
        {
            //スペルの場合はPPが足りないかつ、アクセルはここで返さない
            bool isCantPlaySpell = hitCard.SelfBattlePlayer.Class.SkillApplyInformation.HasCantPlaySpellFilter();
            if (playerPp < hitCard.Cost && !isMutationPlayPp)
            {
                alertType = BattleAlertType.NotEnoughPp;
                isClass = false;
            }
            else if (hitCard.SelfBattlePlayer.Class.SkillApplyInformation.IsCantPlay(hitCard) || isCantPlaySpell)
            {
                alertType = BattleAlertType.CannotPlay;
                isClass = false;
            }
            else
            {
                var card = hitCard;
                var inplayText = SkillFilterCreator.ContentKeyword.inplay.ToString();
                var handOtherSelfText = SkillFilterCreator.ContentKeyword.hand_other_self.ToString();
                var countText = SkillFilterCreator.ContentKeyword.count.ToString();
                // NotPassCondition applies when the card has a Skill_pp_fixeduse skill used on
                // accelerate whose fixed PP equals the cost computed for this PP, and one of its
                // compare filters fails. Filters of the form inplay or hand_other_self count > 0
                // are left out of this check.
                if (hitCard.Skills.Any(s =>
                    s.OnWhenAccelerate != 0 &&
                    s is Skill_pp_fixeduse &&
                    ((Skill_pp_fixeduse)s)._fixedUsePP == card.CalcFixedUseCost(playerPp, true) &&
                    s.ConditionFilterCollection.VariableCompareFilter.Any(f =>
                                  !((f.Lhs.Contains(inplayText) ||
                                     f.Lhs.Contains(handOtherSelfText)) &&f.Lhs.Contains(countText) &&
                                    f.Compare == ">" &&
                                    f.Rhs == "0") && !f.Filtering(s.OptionValue))))
                {
                    alertType = BattleAlertType.NotPassCondition;
                    isClass = false;
                }
                else if (!hitCard.Skills.CheckWhenPlaySelectTargetSkillCondition)
                {
                    alertType = BattleAlertType.NoInPlayTarget;
                    isClass = false;
                }
            }
        }
        else if (isMutationPlayPp && type == BattleCardBase.MUTATION_TYPE.CRYSTALLIZE &&
                _battleMgr.BattlePlayer.ClassAndInPlayCardList.Count > 5)
        {
            alertType = BattleAlertType.InPlayIsFull;
        }
        else if (isMutationPlayPp && type == BattleCardBase.MUTATION_TYPE.CRYSTALLIZE && hitCard.SelfBattlePlayer.Class.SkillApplyInformation.IsCantPlay(hitCard))
        {
            alertType = BattleAlertType.CannotPlay;
            isClass = false;
        }
        else if (playerPp < hitCard.Cost)
        {
            alertType = BattleAlertType.NotEnoughPp;
            isClass = false;
        }
        else if (this._battleMgr.BattlePlayer.ClassAndInPlayCardList.Count > 5)
        {
            alertType = PanelMgr.BattleAlertType.InPlayIsFull;
        }
        else if (hitCard.SelfBattlePlayer.Class.SkillApplyInformation.IsCantPlay(hitCard))
        {
            alertType = BattleAlertType.CannotPlay;
            isClass = false;
        }
        // isClass is passed on, but InfoAlertDialogueAction reads it only for the guard and attack
        // types, none of which this method returns.
        this.ShowAlert(alertType, isClass);
        return !(alertType == BattleAlertType.None);
    }
}
