// Stand-in for the standard assets' optimized bloom image effect: it keeps its settings and its source texture; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class BloomOptimized : MonoBehaviour
    {
        public enum Resolution
        {
            Low = 0,
            High = 1,
        }

        public enum BlurType
        {
            Standard = 0,
            Sgx = 1,
        }

        [Range(0.0f, 1.5f)]
        public float threshold = 0.25f;
        [Range(0.0f, 2.5f)]
        public float intensity = 0.75f;
        [Range(0.25f, 5.5f)]
        public float blurSize = 1.0f;
        public Resolution resolution = Resolution.Low;
        [Range(1, 4)]
        public int blurIterations = 1;
        public BlurType blurType = BlurType.Standard;
        public Shader fastBloomShader;

        /// <summary>The texture another camera renders into, taken as the bloom's source.</summary>
        public RenderTexture sourceRT;
    }
}
