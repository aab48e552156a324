// State of SceneLoungeManager that its pieces read and no piece declared.
using UnityEngine;

public partial class SceneLoungeManager : MonoBehaviour
{
    /// <summary>
    /// Where the reset-mapping button sits when the lounge opens; it is put back there on reset.
    /// </summary>
    private Vector3 initialResetButtonPosition;

    /// <summary>
    /// Holds the shop button's CanvasGroup for FadeInShopButton; raycasts come back on only once
    /// the fade has completed.
    /// </summary>
    private class DeferredRaycastEnabler
    {
        public CanvasGroup canvasGroup;

        public void EnableRaycastsDeferred()
        {
            if (null != canvasGroup)
            {
                canvasGroup.blocksRaycasts = true;
            }
        }
    }

    /// <summary>
    /// Zeroes the start delay of a love-interest strip's slide animation, so the strip appears at
    /// once when the lounge opens.
    /// </summary>
    private void ResetStripAnimation(GameObject target)
    {
        if (null == target)
        {
            return;
        }
        AnimationTranslation translation = target.GetComponent<AnimationTranslation>();
        if (null != translation)
        {
            translation.delayAtStart = 0f;
        }
    }
}
