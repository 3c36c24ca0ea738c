/*
 * Runs the step where the player picks the evolution target by releasing the pointer over the
 * evolution target panel collider. Update records which object the release hit, and CheckIsEnd
 * ends the step on a pointer-up after at least one Update got past its gating, or when it was
 * forced (turn over or quit dialog shown). End fades the shader colour, queues hiding of
 * attack-finished markers and the alert, and either hands control to a CheckEvolutionCardProcessor
 * or restores the turn UI and sends a cancel. EvolutionShowMessageVfx shows the markers and the
 * alert that EvolutionHideMessageVfx and End later clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Resource;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.View.Zoom;
using Wizard.Battle.UI;

namespace Wizard.Battle.Touch
{
	/// <summary>進化対象を指定するタッチプロセッサ</summary>
	public class EvolutionDecideTouchProcessor : ITouchProcessor
	{
		private BattleManagerBase _battleMgr;
		private readonly BattlePlayer _battlePlayer;
		private readonly BattleCardBase _targetCard;
		/// <summary>
		/// Holds a single collider, so a release anywhere else leaves _lastTouchedObject null and
		/// End takes the no-target branch.
		/// </summary>
		private readonly GameObject[] _targetObjects;
		private readonly SetShaderGlobalColorBG _shaderColor;
		private GameObject _lastTouchedObject;
		private InputMgr _inputMgr;
		private IBattleResourceMgr _resourceMgr;
		private bool _isForceEnd;
		private bool _isPassingUpdate;
		private readonly Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> _getSkillTargetSelectTouchProcessorFunc;

		public event Func<BattleCardBase, VfxBase> OnEnd;
		Func<VfxBase> OnAfterEvolveDragSelect;

		public EvolutionDecideTouchProcessor(BattleManagerBase battleMgr, BattlePlayer battlePlayer, OperateMgr operateMgr, BattleCardBase targetCard, SetShaderGlobalColorBG shaderColor, InputMgr inputMgr, IBattleResourceMgr resourceMgr, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc, Func<VfxBase> onAfterEvolveDragSelect)
		{
			_battleMgr = battleMgr;
			_battlePlayer = battlePlayer;
			_targetCard = targetCard;
			_shaderColor = shaderColor;
			_targetObjects = new[] { battleMgr.DetailMgr.DetailPanelControl.EvoTargetPanelColliderGameObject };
			_inputMgr = inputMgr;
			_resourceMgr = resourceMgr;
			_isPassingUpdate = false;
			_isForceEnd = false;
			_getSkillTargetSelectTouchProcessorFunc = getSkillTargetSelectTouchProcessorFunc;
			OnAfterEvolveDragSelect = onAfterEvolveDragSelect;
		}

		public VfxBase Start()
		{
			return NullVfx.GetInstance();
		}

		public VfxBase Update(float dt, Camera camera)
		{
			// Recomputed on every Update, so the step is forced to end as soon as it is no longer
			// this player's turn.
			_isForceEnd = !_battlePlayer.IsSelfTurn;

			bool isQuitDialogDisplaying = UIManager.GetInstance().IsQuitDialog();

			// While blocked, the remembered hit is cleared so a later End cancels; only the quit
			// dialog also forces the end, an untouchable view alone just waits.
			if (!_battlePlayer.PlayerBattleView.IsTouchable() || isQuitDialogDisplaying)
			{
				_isForceEnd |= isQuitDialogDisplaying;
				_lastTouchedObject = null;
				return NullVfx.GetInstance();
			}

			//マウスが離された時 (カスタムマウスを使用する場合とそうでない時で処理が違うため分ける)
			if (BattleManagerBase.UseCustomMouse ? _inputMgr.IsClick() : _inputMgr.IsUp())
			{
				_lastTouchedObject = TouchControl.FindTouchPositionObject(_targetObjects, camera);
			}
			// Set only after the gating passed, so CheckIsEnd ignores a pointer-up seen before any
			// unblocked Update.
			_isPassingUpdate = true;

			return NullVfx.GetInstance();
		}

		public VfxWith<ITouchProcessor> End()
		{
			SequentialVfxPlayer vfx = SequentialVfxPlayer.Create();

			//1番下にあったパネルを奥に表示させる
			_battlePlayer.PlayerBattleView.IsEvolutionStart = false;
			_shaderColor.ChangeGlobalShaderColorFadeOut();

			ITouchProcessor touchProcessor = null;
			//対象カードが選択された場合
			if (_lastTouchedObject != null)
			{
				// OnEnd is raised on this branch or at the cancel branch below, never on both,
				// since touchProcessor is null exactly when no target was hit.
				_battleMgr.VfxMgr.RegisterImmediateVfx(OnEnd.GetAllFuncVfxResults(_targetCard));
				// The selectable skills are taken as a list at this moment and passed to the next
				// processor.
				List<SkillBase> selectableSkills = _targetCard.GetSelectTypeSkill(true).ToList();

				touchProcessor = new CheckEvolutionCardProcessor(
					_battleMgr,
					_targetCard,
					_inputMgr,
					selectableSkills,
					_getSkillTargetSelectTouchProcessorFunc,
					null,
					OnAfterEvolveDragSelect);
			}

			// Deferred inside the sequence so the markers are hidden when the returned effects
			// play, not when End is called.
			vfx.Register(InstantVfx.Create(() =>
			{
				List<BattleCardBase> battleCards = _battleMgr.BattlePlayer.InPlayCards.ToList();
				for (int i = 0; i < battleCards.Count(); i++)
				{
					battleCards[i].BattleCardView.HideAttackFinished();
				}
			}));

			// The detail panel is hidden here only when the evolve confirmation preference is on,
			// whichever branch follows.
			if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.CONFIRM_EVOLVE))
			{
				_battleMgr.DetailMgr.DetailPanelControl.Hide();
			}

			//進化対象無し
			if (touchProcessor == null)
			{
				_battleMgr.VfxMgr.RegisterImmediateVfx(OnEnd.GetAllFuncVfxResults(_targetCard));

				//進化スキル選択終了時に終了ボタン等を再表示
				_battleMgr.BattlePlayer.PlayerBattleView.ShowTurnEndButton(true);

				//カーソルで進化対象を選択するのをやめたことをEmit
				EmitHandUtility.SendSlideObject(_battleMgr, NetworkBattleSender.SLIDE_OBJECT_TYPE.Cancel);

				_battleMgr.BattleUIContainer.EnableMenu();
				BattleLogManager.GetInstance().EnableButton();
				_battlePlayer.PlayerBattleView._isEvolutionSkillSelect = false;
			}

			// The hide-alert effect runs in parallel with the sequence; a null processor here
			// means no follow-up step.
			return new VfxWith<ITouchProcessor>(
				ParallelVfxPlayer.Create(vfx, new EvolutionHideMessageVfx(_battleMgr, _resourceMgr)),
				touchProcessor
				);
		}

		public bool CheckIsEnd()
		{
			// Ends on a pointer-up after a passed Update, or at once when forced, even without a
			// release.
			return (_inputMgr.IsUp() && _isPassingUpdate) || _isForceEnd;
		}
	}

	/// <summary>
	/// Marks units that have no attacks left and shows the no-target alert, both only on this
	/// player's turn.
	/// </summary>
	public class EvolutionShowMessageVfx : ParallelVfxPlayer
	{
		public EvolutionShowMessageVfx(BattleManagerBase battleMgr)
		{
			List<BattleCardBase> battleCards = battleMgr.BattlePlayer.InPlayCards.ToList();
			for (int i = 0; i < battleCards.Count(); i++)
			{
				//自分のターン以外は攻撃できるモンスターカードを表示しないようにして混乱をなくす。
				if (battleMgr.BattlePlayer.IsSelfTurn && battleCards[i].IsUnit && battleCards[i].AttackableCount <= 0)
				{
					Register(battleCards[i].BattleCardView.ShowAttackFinished());
				}
			}

			Register(InstantVfx.Create((() =>
			{
				if (battleMgr.BattlePlayer.IsSelfTurn)
				{
					((IBattlePlayerView)battleMgr.BattlePlayer.PlayerBattleView).ShowAlert(PanelMgr.BattleAlertType.NoSelectedEvolutionTarget);
				}
			})));
		}
	}

	/// <summary>
	/// Only hides the no-target alert, with no turn check.
	/// </summary>
	public class EvolutionHideMessageVfx : SequentialVfxPlayer
	{
		public EvolutionHideMessageVfx(BattleManagerBase battleMgr, IBattleResourceMgr resourceMgr)
		{
			Register(InstantVfx.Create((() => {
				((IBattlePlayerView)battleMgr.BattlePlayer.PlayerBattleView).HideAlertDialogue(PanelMgr.BattleAlertType.NoSelectedEvolutionTarget);
			})));
		}
	}
}
