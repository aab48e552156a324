/*
 * The per-frame step driver of the story scene (called from Update after the entries were
 * advanced): it moves the steps queued since the last frame into the active list and, while the
 * newest step is finished (or there is none yet) and the ink story can go on, reads the next ink
 * line and queues the step built from it.
 */
using UnityEngine;

public partial class SceneStoryManager : MonoBehaviour
{
    private void UpdateStoryDriver()
    {
        ScreenOverlay.FlushPendingCommands();
        if (null == inkStory || !inkStory.canContinue)
        {
            return;
        }
        if (ScreenOverlay.GetCommandCount() > 0 && !ScreenOverlay.GetLastEntry().IsDone())
        {
            return;
        }
        inkStory.Continue();
        ScreenOverlay.ParseAndQueue(inkStory.currentText, inkStory.currentTags, inkStory.currentChoices, false, false, false, false);
    }
}
