/*
 * At Start, passes "HD" or "SD" to SetQuality depending on DisplayTuning's screen check.
 */
using UnityEngine;

public partial class HDTrigger : MonoBehaviour
{
    private void Start()
    {
        if (DisplayTuning.IsScreenTallerThan1200())
        {
            this.SetQuality("HD");
        }
        else
        {
            this.SetQuality("SD");
        }
    }
}
