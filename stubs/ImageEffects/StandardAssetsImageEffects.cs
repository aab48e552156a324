// Stands in for Unity Standard Assets' image effects (namespace UnityStandardAssets.ImageEffects):
// ImageEffectBase and the camera effects the game switches on and off (Bloom, BloomOptimized,
// BlurOptimized, Grayscale, NoiseAndGrain, VignetteAndChromaticAberration, TealTone). Nothing is
// rendered on this machine: each effect is a plain MonoBehaviour that keeps the fields the game sets
// and reads; ImageEffectBase keeps the shader and builds the material the effect writes to.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ImageEffectBase : MonoBehaviour
    {
        public Shader shader;
        private Material m_Material;

        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(shader);
                }
                return m_Material;
            }
        }
    }

    public class Bloom : MonoBehaviour
    {
        public float bloomIntensity = 0.5f;
    }

    public class BloomOptimized : MonoBehaviour
    {
    }

    public class BlurOptimized : MonoBehaviour
    {
        /// <summary>
        /// Shared by every blur: how far down the render target the morph gradient starts.
        /// </summary>
        public static float verticalOffsetForRenderTargetMorphGradient = 0.5f;
    }

    public class Grayscale : MonoBehaviour
    {
    }

    public class NoiseAndGrain : MonoBehaviour
    {
    }

    public class VignetteAndChromaticAberration : MonoBehaviour
    {
    }

    public class TealTone : MonoBehaviour
    {
    }
}
