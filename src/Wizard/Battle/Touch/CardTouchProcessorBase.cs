/*
 * Base for touch processors that follow the pointer from a touched card over a set of target
 * cards. Start raises OnTouchStart and hides the detail panel. Update finds the target collider
 * under the pointer, maps it to an enemy class or in-play card and raises unfocus and focus events
 * when the focused object changes. End maps the last focused object to a card and raises either
 * select or not-select. Subclasses attach their handlers in SetupTouchProcessorEvents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using Wizard.Battle.Controller;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
	public class CardTouchProcessorBase : ITouchProcessor
	{
		protected readonly BattleManagerBase _battleMgr;
		protected readonly BattlePlayer _battlePlayer;
		protected readonly BattleCardBase _firstTouchCard;
		/// <summary>
		/// Assigned by subclasses; Update dereferences it, so it must be non-null before the first
		/// Update.
		/// </summary>
		protected IEnumerable<BattleCardBase> _targetCards;
		protected GameObject _lastFocusedObject;
		protected BattleCardBase _lastFocusedCard;
		protected InputMgr _inputMgr;
		public event System.Action OnTouchStart;
		public event System.Func<BattleCardBase, VfxBase> OnFocusTarget; 
		public event System.Func<BattleCardBase, VfxBase> OnUnfocusTarget; 
		public event System.Func<BattleCardBase, VfxBase> OnSelectTarget; 
		public event System.Action<BattleCardBase> OnNotSelectTarget;

		public CardTouchProcessorBase(BattleManagerBase battleMgr, BattleCardBase touchCard, InputMgr inputMgr)
		{
			_battleMgr = battleMgr;
			_battlePlayer = battleMgr.BattlePlayer;
			_firstTouchCard = touchCard;
			_inputMgr = inputMgr;
			// Called before any derived constructor body runs.
			SetupTouchProcessorEvents();
		}

		public virtual VfxBase Start()
		{
			if (OnTouchStart != null)
			{
				OnTouchStart();
			}
			_battlePlayer.PlayerBattleView.HideDetailPanel();
			return NullVfx.GetInstance();
		}

		public virtual VfxBase Update(float dt, Camera camera)
		{
			var targetCollidersObject = _targetCards.Select(s => s.BattleCardView.Collider.gameObject);
			var currentFocusedObject = TouchControl.FindTouchPositionObject(targetCollidersObject, camera);
			var result = (VfxBase) NullVfx.GetInstance();
			// Fires only when the object under the pointer changes; staying on the same object
			// returns NullVfx.
			if (currentFocusedObject != null && _lastFocusedObject != currentFocusedObject)
			{
				// The lookup is against the enemy's class and in-play cards, so a collider from
				// any other list yields null here and is skipped like a player card.
				var card = _battleMgr.BattleEnemy.ClassAndInPlayCardList.SingleOrDefault(c => c.BattleCardView.Collider.gameObject == currentFocusedObject);
				// Returns before updating _lastFocusedObject, so the same object is checked again
				// on the next frame.
				if (card == null || card.IsPlayer)
				{
					return NullVfx.GetInstance();
				}
				// Unfocus of the previous card, which may be null, plays before focus of the new
				// one.
				result = SequentialVfxPlayer.Create(
					OnUnfocusTarget.GetAllFuncVfxResults(_lastFocusedCard),
					OnFocusTarget.GetAllFuncVfxResults(card)
				);
				_lastFocusedCard = card;
			}
			else if (currentFocusedObject == null)
			{
				// Runs on every frame with nothing under the pointer, so unfocus handlers fire
				// repeatedly, not just once on leaving.
				result = OnUnfocusTarget.GetAllFuncVfxResults(_lastFocusedCard);
				_lastFocusedCard = null;
			}
			_lastFocusedObject = currentFocusedObject;
			return result;
		}

		public virtual VfxWith<ITouchProcessor> End()
		{
			// SingleOrDefault throws if two cards share the collider object. Ending on nothing or
			// on the touched card itself counts as not selecting a target.
			var result = _battleMgr.BattleEnemy.ClassAndInPlayCardList.SingleOrDefault(c => c.BattleCardView.Collider.gameObject == _lastFocusedObject);
			if (result == null || result == _firstTouchCard)
			{
				EventExtension.Call(OnNotSelectTarget, _firstTouchCard);
				return new VfxWith<ITouchProcessor>(NullVfx.GetInstance(), null);
			}
			return new VfxWith<ITouchProcessor>(OnSelectTarget.GetAllFuncVfxResults(result), null);
		}

		BattleCardBase GetBattleCardFromObject(GameObject cardObject)
		{
			return _battlePlayer.InPlayCards.SingleOrDefault(c => c.BattleCardView.CardWrapObject == cardObject);
		}

		/// <summary>
		/// By default the gesture ends as soon as the input is no longer pressed.
		/// </summary>
		public virtual bool CheckIsEnd()
		{
			if (!_inputMgr.IsPress())
			{
				return true;
			}
			return false;
		}

		protected virtual void SetupTouchProcessorEvents()
		{
		}

		protected VfxBase CreateOpenCardDetailVfx(BattleCardBase targetCard, bool isPlayer)
		{
			_battlePlayer.PlayerBattleView.ShowDetailPanel(_battleMgr, _battleMgr.OperateMgr, targetCard,
				DetailPanelControl.ShowRequest.NORMAL, BattleLogItem.CardTextureOption.Null, false, "");
			EmitHandUtility.SendSelectObject(_battleMgr, targetCard);
			return NullVfx.GetInstance();
		}
	}
}
