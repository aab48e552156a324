/*
 * Each frame, turns this object's particle renderer off while the assigned canvas group's alpha is
 * at or below the threshold, and on otherwise.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class AnimationParticleSystemCutoff : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake; stays null if the object has no particle system, which leaves Update
    /// doing nothing.
    /// </summary>
    private ParticleSystemRenderer 
particleRenderer;
    public CanvasGroup source;
    public float hideAtValueLessOrEqual = 0.01f;

    void Update()
    {
        if ((UnityEngine.Object)null != (UnityEngine.Object)this.source && (UnityEngine.Object)null != (UnityEngine.Object)this.particleRenderer)
        {
            // With the default 0.01, an alpha of 0.01 hides the particles and 0.02 shows them.
            if ((double)this.source.alpha <= (double)this.hideAtValueLessOrEqual)
            {
                ((Renderer)this.particleRenderer).enabled = false;
            }
            else
            {
                ((Renderer)this.particleRenderer).enabled = true;
            }
        }
    }

    void Awake()
    {
        if ((UnityEngine.Object)null != (UnityEngine.Object)(ParticleSystem)this.gameObject.GetComponent<ParticleSystem>())
        {
            this.particleRenderer = ((Component)this.gameObject.GetComponent<ParticleSystem>()).GetComponent<ParticleSystemRenderer>();
        }
    }

}
