// Stands in for the Video Glitches image effects package (namespace VideoGlitches): its
// ImageEffectBase, which the game's own VideoGlitchSpectrumOffsetMask extends, and the effects the
// game switches on and off (NoiseAnalog, NoiseDigital, OldVHS, SpectrumOffset, VHSPause). Nothing is
// rendered on this machine: the base builds, from the shader named by ShaderAssetPath, the material
// that SetMaterialParameters writes to; the effects are plain MonoBehaviours.
using UnityEngine;

namespace VideoGlitches
{
    public abstract class ImageEffectBase : MonoBehaviour
    {
        private Material m_Material;

        /// <summary>
        /// Path, under Resources, of the shader the effect renders with.
        /// </summary>
        protected abstract string ShaderAssetPath { get; }

        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find(ShaderAssetPath));
                }
                return m_Material;
            }
        }

        /// <summary>
        /// Writes the effect's settings into the material.
        /// </summary>
        protected virtual void SetMaterialParameters()
        {
        }

        public virtual void ResetDefaultValues()
        {
        }
    }

    public class VideoGlitchNoiseAnalog : MonoBehaviour
    {
    }

    public class VideoGlitchNoiseDigital : MonoBehaviour
    {
    }

    public class VideoGlitchOldVHS : MonoBehaviour
    {
    }

    public class VideoGlitchSpectrumOffset : MonoBehaviour
    {
    }

    public class VideoGlitchVHSPause : MonoBehaviour
    {
    }
}
