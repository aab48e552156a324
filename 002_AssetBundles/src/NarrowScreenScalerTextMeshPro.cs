/*
 * Sets a TextMeshPro label's font size from the screen's height-over-width ratio whenever the
 * object is enabled, taking the first configured tier whose ratio the screen exceeds.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class NarrowScreenScalerTextMeshPro : MonoBehaviour
{
    #region GarviMex Variables
    public List<ScreenAspectRatioAndTextSize> textSizeTiers;
    #endregion

    #region Private Variables
    private TextMeshProUGUI textMesh;
    #endregion

    #region UnityFunctions
    void Awake()
    {
        textMesh = gameObject.GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        ApplyFontSizeForAspectRatio();
    }

    void OnDestroy()
    {
        textMesh = null;
    }

    #endregion

    #region GarviMex Functions
    void ApplyFontSizeForAspectRatio()
    {
        // Awake fetches the label before OnEnable runs, so this returns only when no label is
        // attached.
        if (null == textMesh) return;

        // Tiers are checked in list order, so they should run from tallest ratio down; with tiers
        // 2.0 and 1.5, a 1.8 screen gets the 1.5 size.
        for (int i = 0; i < textSizeTiers.Count; i++)
        {
            if (DisplayTuning.AspectRatioHeightOverWidthI() > textSizeTiers[i].aspectRatio)
            {
                textMesh.fontSize = textSizeTiers[i].fontSize;
                return;
            }
        }
        // Fall to minimum in the very unlikely case aspect ratio is even lower than the skinniest
        textMesh.fontSize = textSizeTiers[(textSizeTiers.Count - 1)].fontSize;
    }
    #endregion
}
