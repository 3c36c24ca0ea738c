/*
 * Stands in for a battle card view that has no visible card. Its GameObject is the instance from
 * VirtualCardDummyGameObject, and every resource and effect loader returns NullVfx's instance. Its
 * hand-cost, frame-effect and attack-target helpers are empty versions, and its display and voice
 * methods have no body. All instances share one NullReadOnlyVoiceInfo held in a static field,
 * which a constructor creates when the field is null.
 */
using UnityEngine;
using System;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.View.Presenter;

namespace Wizard.Battle.View
{
	public class NullBattleCardView : BattleCardView
	{
		private static NullReadOnlyVoiceInfo _dummyVoice;
		public static void ReleaseSharedDummy() {
			// After this, the next constructor creates a fresh shared voice object; views built
			// earlier keep the old one, and InitializeVoiceInfo called before that assigns null.
			_dummyVoice = null;
		}
		public new class NullAttackTargetSelectInfo : BattleCardView.AttackTargetSelectInfo {
			/// <summary>
			/// Returns a lambda that does nothing, so the result is a callable delegate rather than
			/// null.
			/// </summary>
			public override Action DisableAttackTargettingMovement() {
				return () => { return; };
			}
		}
		public override UnityEngine.GameObject GameObject {
			// The setter discards the value, so code that assigns GameObject cannot replace the
			// dummy.
			get { return VirtualCardDummyGameObject.GetInstance(); }
			protected set { }
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NullBattleCardView(BuildInfo buildInfo) : base(buildInfo)
		{
			// 音声は使いまわす
			if (_dummyVoice == null)
			{
				_dummyVoice = new NullReadOnlyVoiceInfo();
			}
			// Assigned after base(buildInfo) has run, so any VoiceInfo the base constructor set is
			// replaced by the shared dummy.
			VoiceInfo = _dummyVoice;
		}

		protected override IHandCostView CreateHandCostView(HandCostViewType type) {
			// Hand cost display gets HandCostViewNull instead of a real cost view.
			return new HandCostViewNull();
		}
		/// <summary>
		/// 全テキスト初期化処理
		/// </summary>
		public override void InitializeAttachedObjectDictionary()
		{
		}
		/// <summary>
		/// 音声ファイル名の初期化
		/// </summary>
		public override void InitializeVoiceInfo(int cardID)
		{
			// Ignores cardID and re-assigns the shared dummy, so no card-specific voice data is
			// loaded.
			VoiceInfo = _dummyVoice;
		}

		/// <summary>
		/// バトルカードアイコンの設定（アニメーション付き）
		/// </summary>
		public override void SetupIconAnimations(BattleCardBase card, SkillCollectionBase skills)
		{
		}
		/// <summary>
		/// リソースロード
		/// </summary>
		public override VfxBase LoadResource() { return NullVfx.GetInstance(); }
		/// <summary>
		/// 変身用化身カードリソースロード
		/// </summary>
		public override VfxBase LoadChoiceTransformCardsResources(BattleCardBase card) { return NullVfx.GetInstance(); }
		/// <summary>
		/// リソースアンロード
		/// </summary>
		public override VfxBase UnloadResource() { return NullVfx.GetInstance(); }
		//--- 表示制御
		/// <summary>
		/// カードテンプレートのリセット
		/// </summary>
		public override void ResetTemplate() { }

		/// <summary>
		/// カードの移動可否状態の更新
		/// </summary>
		public override void UpdateMovability() { }

		public override void HideCanPlayEffect() { }
		/// <summary>
		/// Parameter updates are dropped: offence, life and cost passed here are neither stored nor
		/// shown.
		/// </summary>
		public override void UpdateOffence(int offence) { }

		public override void UpdateLife(int life) { }
		public override void UpdateCost(int cost, bool isGenerateInHand, bool playEffect, bool isForceUpdate) { }
		//--- 再生制御
		/// <summary>
		/// 再生用オブジェクト生成
		/// </summary>
		protected override void SetupVoiceObject() { }
		/// <summary>
		/// ファイル名のセット
		/// </summary>
		public override void SetVoiceFileCueName(string cueName) { }
		/// <summary>
		/// スキル文言の再生
		/// </summary>
		public override void PlayVoice(string voiceName) { }
		/// <summary>
		/// 音声を止める
		/// </summary>
		public override void StopVoice() { }
		/// <summary>
		/// 手札のオンオフ
		/// </summary>
		public override void ShowInHandFrameEffect(bool enable) { }

		public override void ShowInHandFrameEffect(bool enable, HandCardFrameEffectType type) { }
		/// <summary>
		/// フィールドに存在する際の回復呪文演出ロード
		/// </summary>
		public override VfxBase RecoveryInPlay() { return NullVfx.GetInstance(); }
		/// <summary>
		/// 手札に存在する際の回復呪文演出ロード
		/// </summary>
		public override VfxBase RecoveryInHand() { return NullVfx.GetInstance(); }
		/// <summary>
		/// バトルカードアイコンを設定する
		/// </summary>
		public override VfxBase InitializeBattleCardIcon(BattleCardBase card, SkillCollectionBase collection)
		{
			// Icon setup, addition and deletion all return NullVfx's instance without using their
			// arguments.
			return NullVfx.GetInstance();
		}
		public override Vfx.VfxBase AddBattleCardIcon(string iconType, string iconFileName)
		{
			return NullVfx.GetInstance();
		}
		public override Vfx.VfxBase DeleteBattleCardIcon(string iconType)
		{
			return NullVfx.GetInstance();
		}
		/// <summary>
		/// 進化演出ロード
		/// </summary>
		public override VfxBase LoadEvolveFrameEffect() { return NullVfx.GetInstance(); }

		protected override AttackTargetSelectInfo CreateAttackTargetSelectInfo() {
			// Pairs with the nested NullAttackTargetSelectInfo, so disabling attack-target
			// movement yields an empty action.
			return new NullAttackTargetSelectInfo();
		}
		protected override InPlayCardFrameEffectControl CreateInPlayCardFrameEffectControl(BuildInfo buildInfo) {
			// Uses the frame-effect control whose overrides are empty, so this view neither shows
			// nor hides in-play frame effects.
			return new NullInPlayCardFrameEffectControl();
		}
		public override void SetNormalLabelEnable(bool isEnable) { }
	}
}
