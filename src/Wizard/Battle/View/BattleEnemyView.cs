/*
 * Drives the opponent's side of the battle screen. It places the shared panel, fires OnSelect
 * before choice and select prompts, and builds VfxBase sequences for hand recovery, attack
 * preparation, attack-effect hiding and fusion. Most methods return Sequential or Parallel players
 * that run later, so work inside InstantVfx delegates (setting IsSelecting, re-parenting, layer
 * changes) happens at play time rather than when the method is called. Factory overrides hand
 * enemy-specific hand, in-play, play-queue and attack-select objects to the base class. Several
 * paths shorten or skip animation during recovery, virtual battles or admin watch.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
	public class BattleEnemyView : BattlePlayerViewBase
	{
		/// <summary>
		/// Enemy-side scene object names, supplied to the base class through these overrides.
		/// </summary>
		protected override string HandDeckObjectName => "EHandDeck";

		protected override string InPlayCardObjectName => "EFieldCard";

		protected override string CemeteryObjectName => "EnemyCemetery";

		protected override string BanishObjectName => "EnemyBanish";

		public BattleEnemyView(BattleEnemy battlePlayer)
			: base(battlePlayer)
		{
		}

		public override void Setup(GameObject statusPanel, GameObject uiContainer, GameObject btlContainer, GameObject battle3DContainer)
		{
			base.Setup(statusPanel, uiContainer, btlContainer, battle3DContainer);
			CommonPanel.transform.localPosition = new Vector3(-140f, 160f, 0f);
			// Setup starts with no selection in progress; RegisterPlayCard and DisableSettingFlag
			// clear the flag again later.
			IsSelecting = false;
			// On iPhone X the parent UIAnchor is bound to the UI camera and enabled, and the panel
			// moves from x -140 to x -410.
			if (UIManager.IsIphoneX)
			{
				UIAnchor component = CommonPanel.transform.parent.GetComponent<UIAnchor>();
				component.uiCamera = UIManager.GetInstance().getCamera();
				component.enabled = true;
				CommonPanel.transform.localPosition = new Vector3(-410f, 160f, 0f);
			}
		}

		public override VfxBase StartShowChoice(BattleCardBase actCard, SkillBase choiceSkill, List<BattleCardBase> choiceCards, bool isEvol, BattleCardBase accelerateCard)
		{
			// OnSelect fires before the base builds the prompt Vfx, so listeners run even if that
			// Vfx is played later.
			OnSelect.Call();
			return base.StartShowChoice(actCard, choiceSkill, choiceCards, isEvol, accelerateCard);
		}

		public override VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol)
		{
			OnSelect.Call();
			return base.StartShowSelect(actCard, skill, selectableCards, isEvol);
		}

		public override void RegisterPlayCard(BattleCardBase actCard)
		{
			// The played card is only hidden in the hand view, not removed, and any selection
			// state is cleared.
			HandView.HideCardFromView(actCard.BattleCardView);
			IsSelecting = false;
		}

		public override void DisableSettingFlag()
		{
			IsSelecting = false;
		}

		public override SideLogControl GetSideLogControl(bool isSkillTargetSelect)
		{
			// A separate side log is used only for skill target selection under admin watch.
			if (isSkillTargetSelect && GameMgr.GetIns().IsAdminWatch)
			{
				return this.BattleMgr.ESelectSkillSideLogControl;
			}
			return this.BattleMgr.ESideLogControl;
		}

		public override VfxBase RecoveryInHandCards()
		{
			// Three phases run in order: every hand card's resource loads in parallel, then each
			// view is put back into the hand, then the hand shuffles. Views are activated right
			// away, before any loading finishes.
			ParallelVfxPlayer rv = ParallelVfxPlayer.Create();
			ParallelVfxPlayer parallelVfxPlayer = ParallelVfxPlayer.Create();
			foreach (BattleCardBase handCard in _battlePlayer.HandCardList)
			{
				IBattleCardView view = handCard.BattleCardView;
				view.GameObject.SetActive(value: true);
				rv.Register(handCard.LoadResource());
				SequentialVfxPlayer sequentialVfxPlayer = SequentialVfxPlayer.Create();
				sequentialVfxPlayer.Register(InstantVfx.Create(delegate
				{
					MotionUtils.SetLayerAll(view.GameObject, 10);
					HandView.AddCardToView(view, 0.01f);
					_battlePlayer.HandControl.AttachCardView(view);
				}));
				parallelVfxPlayer.Register(sequentialVfxPlayer);
			}
			VfxBase rv2 = HandView.ShuffleHand();
			return SequentialVfxPlayer.Create(rv, parallelVfxPlayer, rv2);
		}

		public override VfxBase RecoveryTurnStart()
		{
			// After the base turn-start recovery, the player's turn-end button is hidden and the
			// enemy AI is started again.
			VfxBase rv = base.RecoveryTurnStart();
			InstantVfx rv2 = InstantVfx.Create(delegate
			{
				this.BattleMgr.BattlePlayer.PlayerBattleView.TurnEndButtonUI.HideBtn();
				this.BattleMgr.EnemyAI.ExecuteEnemyAI(false);
			});
			return SequentialVfxPlayer.Create(rv, rv2);
		}

		public override VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
		{
			InstantVfx rv = InstantVfx.Create(delegate
			{
				FloatCardUpwardsDuringAttack(attackInitiator);
				if (AttackSelectControl.IsCardTranslatable(attackTarget))
				{
					FloatCardUpwardsDuringAttack(attackTarget);
				}
			});
			// The 0.1 s wait matches the default tween time, so both cards reach their raised
			// position before the attack continues.
			return SequentialVfxPlayer.Create(rv, WaitVfx.Create(0.1f));
		}

		private void FloatCardUpwardsDuringAttack(IBattleCardView cardInvolvedInAttack, float timeToReachTopPosition = 0.1f)
		{
			// The tween is skipped during either kind of recovery. Otherwise the card moves to
			// local z -100 with easeOutExpo.
			if (!BattleMgr.IsRecovery && !OCFastCompetitionManager.GetInstance().IsWatchRecovery)
			{
				iTween.MoveTo(cardInvolvedInAttack.CardWrapObject, iTween.Hash("z", -100f, "time", timeToReachTopPosition, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
			}
		}

		public override VfxBase UpdateHandsSelectState(bool isSelecting)
		{
			// IsSelecting changes only when this Vfx plays. Each hand card then has its forced-off
			// arrows reset and its movability recomputed against the new flag.
			return InstantVfx.Create(delegate
			{
				IsSelecting = isSelecting;
				foreach (BattleCardBase handCard in _battlePlayer.HandCardList)
				{
					handCard.BattleCardView.areArrowsForcedOff = false;
					handCard.BattleCardView.UpdateMovability();
				}
			});
		}

		public override bool IsTouchable()
		{
			// Enemy cards can be touched only under admin watch.
			return GameMgr.GetIns().IsAdminWatch;
		}

		public override void SetTouchable(bool enable)
		{
			// Playability is refreshed only under admin watch and only while no selection is in
			// progress.
			if (GameMgr.GetIns().IsAdminWatch && !IsSelecting)
			{
				_battlePlayer.UpdateHandCardsPlayability(forced: false);
			}
		}

		public override void ClearPlayQueue()
		{
			PlayQueueView.ForceClearPlayQueue();
		}

		public override void ShowCommonPanel()
		{
			CommonPanel.SetActive(value: true);
		}

		protected override AttackSelectControl CreateAttackSelectControl()
		{
			return new EnemyAttackSelectControl();
		}

		protected override HandViewBase CreateHandView(GameObject gameObject)
		{
			return new EnemyHandView(gameObject, _battlePlayer.BattleCamera);
		}

		protected override PlayQueueViewBase CreatePlayQueueView()
		{
			return new EnemyPlayQueueView(_battlePlayer.BattleCamera);
		}

		protected override InPlayViewBase CreateInPlayView(GameObject gameObject)
		{
			return new EnemyInplayView(gameObject);
		}

		public override VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards)
		{
			ParallelVfxPlayer rv = ParallelVfxPlayer.Create();
			// The list comes from the global manager's BattleEnemy, not from _battlePlayer.
			List<BattleCardBase> classAndInPlayCardList = BattleManagerBase.GetIns().BattleEnemy.ClassAndInPlayCardList;
			for (int k = 0; k < classAndInPlayCardList.Count; k++)
			{
				BattleCardBase inPlayCard = classAndInPlayCardList[k];
				// Frame effects stay on cards being targeted and on cards that cannot attack.
				// Example: three attackable cards with one of them targeted yields two hide
				// effects.
				if (!inPlayCard.Attackable || _targetCards.Contains(inPlayCard))
				{
					continue;
				}
				rv.Register(InstantVfx.Create(delegate
				{
					inPlayCard.BattleCardView._inPlayFrameEffect.HideFrameEffect();
				}));
			}
			return rv;
		}

		public override VfxBase ReturnActCardAfterFusion(IBattleCardView fusionCardView)
		{
			// No fusion return animation plays during recovery or a virtual battle.
			if (BattleManagerBase.GetIns().IsRecovery || BattleManagerBase.GetIns().IsVirtualBattle)
			{
				return NullVfx.GetInstance();
			}
			SequentialVfxPlayer sequentialVfxPlayer = SequentialVfxPlayer.Create();
			GameObject cardObject = fusionCardView.GameObject;
			// The effect loads at the card's transform. The next step copies the card's rotation
			// onto it and sets its layer, which is only possible once it has loaded.
			LoadAndPlayEffectVfx effectVfx = new LoadAndPlayEffectVfx(FUSION_EFFECT_PATH, FUSION_SE_PATH, fusionCardView.Transform, 0f);
			sequentialVfxPlayer.Register(effectVfx);
			sequentialVfxPlayer.Register(InstantVfx.Create(delegate
			{
				GameObject gameObject = effectVfx.PlayEffectAndSeVfxData.GetLoadedGameObject();
				gameObject.transform.eulerAngles = fusionCardView.Transform.eulerAngles;
				MotionUtils.SetLayerAll(gameObject, 31);
			}));
			// Outside admin watch the card's layer changes immediately when this method runs, not
			// when the Vfx plays. The object is deactivated and reactivated around the change.
			if (!GameMgr.GetIns().IsAdminWatch)
			{
				cardObject.SetActive(value: false);
				MotionUtils.SetLayerAll(cardObject, 10);
				cardObject.SetActive(value: true);
			}
			sequentialVfxPlayer.Register(WaitVfx.Create(0.3f));
			// After 0.3 s the card is re-parented under HandDeck, removed from the play queue and
			// unhidden back into the hand.
			sequentialVfxPlayer.Register(InstantVfx.Create(delegate
			{
				cardObject.SetActive(value: false);
				cardObject.transform.SetParent(HandDeck.transform);
				cardObject.SetActive(value: true);
				PlayQueueView.RemoveCardFromView(fusionCardView, false);
				HandView.UnhideCardFromView(fusionCardView, FUSION_CARD_HAND_BACK_TIME);
			}));
			sequentialVfxPlayer.Register(WaitVfx.Create(0.25f));
			// Outside admin watch the card's number label is shown between two 0.25 s waits,
			// giving 0.8 s of waits in total after the effect.
			if (!GameMgr.GetIns().IsAdminWatch)
			{
				sequentialVfxPlayer.Register(new ShowCardNumberLabelVfx(fusionCardView, false, true, true));
			}
			sequentialVfxPlayer.Register(WaitVfx.Create(0.25f));
			return sequentialVfxPlayer;
		}

		public override VfxBase CreateBeforeFusionVfx(BattleCardBase fusionCard, List<BattleCardBase> ingredientCards)
		{
			SequentialVfxPlayer sequentialVfxPlayer = SequentialVfxPlayer.Create();
			// Under admin watch the sequence is returned empty, so no pre-fusion animation plays.
			if (GameMgr.GetIns().IsAdminWatch)
			{
				return sequentialVfxPlayer;
			}
			sequentialVfxPlayer.Register(PlayQueueView.AddCardToViewVfx(fusionCard.BattleCardView, true, false, false));
			BattleManagerBase instance = BattleManagerBase.GetIns();
			// Ingredient number labels are added only in replays, AI network battles or single
			// battles, and never during recovery.
			if (GameMgr.GetIns().IsReplayBattle || GameMgr.GetIns().IsAINetwork || instance is SingleBattleMgr)
			{
				if (!instance.IsRecovery)
				{
					ParallelVfxPlayer parallelVfxPlayer = ParallelVfxPlayer.Create();
					for (int i = 0; i < ingredientCards.Count; i++)
					{
						IBattleCardView battleCardView = ingredientCards[i].BattleCardView;
						parallelVfxPlayer.Register(new ShowCardNumberLabelVfx(battleCardView, true, true, true));
						parallelVfxPlayer.Register(InstantVfx.Create(delegate
						{
							Debug.LogError("今までShowNameLabelしてたとこ");
						}));
					}
					sequentialVfxPlayer.Register(parallelVfxPlayer);
				}
			}
			// As the final step, the ingredient cards in hand are shown as selected.
			sequentialVfxPlayer.Register(new SkillSelectHandCardsVfx(ingredientCards, SkillSelectHandCardsVfx.Kind.Default));
			return sequentialVfxPlayer;
		}
	}
}
