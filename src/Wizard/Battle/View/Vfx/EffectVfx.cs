/*
 * Play runs the given action, records Time.time and marks the step ended at once. The effect
 * itself is then tracked by calling UpdateEffect every frame. That check hands the effect to the
 * resource manager for destruction and sets IsEffectEnd once its Spine animation and its child
 * particle systems have stopped, or once 10 seconds have passed since Play. With a null effect,
 * IsEffectEnd is set on the first check after Play.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// エフェクト再生と終了判定
	/// </summary>
	public class EffectVfx : VfxBase, IEffectVfx
	{
		private readonly Action m_action;
		private readonly EffectBattle m_effect;
		private float effectStartTime;
		private readonly IBattleResourceMgr m_resourceMgr;

		public virtual bool IsEffectEnd { get; protected set; }
		/// <summary>
		/// Timeout in seconds, measured from the Time.time stored in Play. Past it the effect
		/// counts as finished even if it is still playing.
		/// </summary>
		private const float maxEffectLength = 10.0f;

		public EffectVfx(Action action, EffectBattle effect, IBattleResourceMgr resourceMgr)
		{
			m_effect = effect;
			m_action = action;
			m_resourceMgr = resourceMgr;
		}

		public override void Play()
		{
			m_action.Invoke();
			effectStartTime = Time.time;
			IsEnd = true;
		}

		//毎フレームEffectの状態を教える判定
		public void UpdateEffect()
		{
			RemoveCheck();
		}
		//演出として終了した場合
		public void RemoveCheck()
		{
			if (IsEnd && m_effect != null)
			{
				if (PlayConfirmation(m_effect))
				{
					DestroyEffect();
				}
			}
			else if (IsEnd && !IsEffectEnd)
			{ 
				//エフェクトの管轄が無い場合はここですぐ強制終了
				IsEffectEnd = true;
			}
		}
		//エフェクト削除
		public void DestroyEffect()
		{
			m_resourceMgr.DestroyEffectBattleInstance(m_effect);
			IsEffectEnd = true;
		}

		//エフェクトの状態チェック
		private bool PlayConfirmation(EffectBattle effect)
		{
			//タイムアウトしているか
			if (Time.time - effectStartTime > maxEffectLength)
			{
				return true;
			}

			//Spine再生中なら未終了
			if (effect.AnimationObj != null)
			{
				if (effect.AnimationObj.isPlaying) return false;
				// A stopped animation object is hidden before the particles are checked, so it
				// stays hidden even when particles keep the effect alive.
				effect.AnimationObj.gameObject.SetActive(
					false
				);
			}
			//パーティクル再生中なら未終了
			foreach (Transform transformItem in effect.transform)
			{
				var m_particle = transformItem.GetComponent<ParticleSystem>();
				if (m_particle != null && m_particle.IsAlive()) return false;
			}

			return true;
		}
	}
}
