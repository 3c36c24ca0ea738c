/*
 * Turns this object's children into particles of its ParticleSystem. Start switches off automatic
 * emission and arms a timer with the start delay. Each time the timer runs out, Update emits one
 * particle per child at that child's local position. It takes values from the child's
 * UniqueParticleParam when one is present, and otherwise from the main module's constants. The
 * timer then reloads with the emission period if the system loops; otherwise it becomes infinite,
 * so a non-looping system emits one round only.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 共有パーティクルで使用するオブジェクトの配置・削除を制御するクラス
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public class SharedParticleEmitter : MonoBehaviour
    {
        private ParticleSystem m_ParticleSystem;
        /// <summary>
        /// Period between emission rounds, in seconds.
        /// </summary>
        private float m_EmissionFrequency = 1f;         // m_ParticleSystem.emissionの出力周期
        /// <summary>
        /// Seconds left until the next round.
        /// </summary>
        private float m_Timer;

        void Start()
        {
            //パーティクル周期の基準とするためParticleSystemを取得
            m_ParticleSystem = gameObject.GetComponent<ParticleSystem>();
            if (null == m_ParticleSystem)
            {
                // Removes only this component; the object and its ParticleSystem stay.
                Destroy(this);
                return;
            }

            // Automatic emission is turned off so that every particle comes from the Emit calls in
            // Update.
            m_ParticleSystem.enableEmission = false;
            m_Timer = m_ParticleSystem.main.startDelay.constant;
            // Example: an emissionRate of 4 gives 0.25 s; a rate of 0 gives positive infinity, so
            // only one round is emitted.
            m_EmissionFrequency = 1f / m_ParticleSystem.emissionRate;
        }

        void Update()
        {
            m_Timer -= Time.deltaTime;
            if(m_Timer > 0)
            {
                return;
            }

            // Read once per round and reused for each child that has no UniqueParticleParam.
            var param = m_ParticleSystem.main;
            for (int i = 0; i < gameObject.transform.childCount; ++i)
            {
                var child = gameObject.transform.GetChild(i).gameObject;
                var particleParam = child.GetComponent<UniqueParticleParam>();

                ParticleSystem.Particle particle = new ParticleSystem.Particle();
                if(null != particleParam)
                {
                    // 子に置かれたUniqueParticleParamに従ってobjectを配置する
                    particle.angularVelocity = particleParam.angularVelocity;
                    particle.axisOfRotation = particleParam.axisOfRotation;
                    particle.startColor = particleParam.color;
                    particle.remainingLifetime = particleParam.lifeTime;
                    particle.position = child.transform.localPosition;
                    particle.randomSeed = particleParam.randomSeed;
                    particle.rotation = particleParam.rotation;
                    particle.startSize = particleParam.size;
                    particle.startLifetime = particleParam.startLifeTime;
                    particle.velocity = particleParam.velocity;
                }
                else
                {
                    // Without UniqueParticleParam, constant values from the main module are used,
                    // and remaining lifetime equals start lifetime, so the particle begins at full
                    // life.
                    particle.position = child.transform.localPosition;
                    particle.rotation = param.startRotation.constant;
                    particle.startColor = param.startColor.color;
                    particle.startLifetime = param.startLifetime.constant;
                    particle.startSize = param.startSize.constant;
                    particle.remainingLifetime = param.startLifetime.constant;
                }
                m_ParticleSystem.Emit(particle);
            }

            if (param.loop)
            {
                // Looping systems wait one full period; otherwise the timer becomes infinite and
                // no later round is emitted.
                m_Timer = m_EmissionFrequency;
            }
            else
            {
                m_Timer = float.PositiveInfinity;
            }
        }
    }
}
