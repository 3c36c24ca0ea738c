/*
 * Holds per-child values that SharedParticleEmitter copies field by field into the particle it
 * emits at that child's position, replacing the main-module defaults it would otherwise use.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// SharedParticleEmitterで配置するオブジェクトを特徴づけるクラス
    /// </summary>
    public class UniqueParticleParam : MonoBehaviour
    {
        public float angularVelocity;   // ParticleSystem.Particle.angularVelocity
        public Vector3 axisOfRotation;  // ParticleSystem.Particle.axisOfRotation
        public Color32 color;           // ParticleSystem.Particle.startColor
        public float lifeTime = 1f;     // ParticleSystem.Particle.remainingLifetime
        public uint randomSeed;         // ParticleSystem.Particle.randomSeed
        public float rotation;          // ParticleSystem.Particle.rotation
        public float size = 1f;         // ParticleSystem.Particle.startSize
        /// <summary>
        /// Copied into startLifetime, while lifeTime sets remainingLifetime; both default to 1.
        /// </summary>
        public float startLifeTime = 1f;
        public Vector3 velocity;        // ParticleSystem.Particle.velocity
    }
}
