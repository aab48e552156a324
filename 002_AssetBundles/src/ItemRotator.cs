/*
 * Holds a list of texts prepared by ConfigureEllipsis and a pooled timer. SelectNextItemWrap
 * switches to a new text only when the timer reports a pending flag, and otherwise returns the
 * same current text. Each take, release, detach or return method hands back the current text,
 * clears it and passes rotationInterval to the timer; they differ only in which timer call they
 * make. ConfigureEllipsis must run first: until it keeps at least one non-empty text, every
 * selection returns null.
 */
using System.Collections.Generic;

public class ItemRotator
{
    /// <summary>
    /// Per instance, so each rotator in incremental mode steps through its own list with its own
    /// counter.
    /// </summary>
    private int currentIndex;
    private List<string> items;
    private DecayingPoolItem timer;
    private string currentItem;

    private float rotationInterval = 10f;
    private IdGenerationMode rotationMode = IdGenerationMode.incremental;
    private int maxLength = 256;

    public ItemRotator()
    {
        timer = DecayingPoolItem.CreateValueEntry(0f, true);
    }

    public string SelectNextItemWrap()
    {
        if (items == null || timer == null)
        {
            return null;
        }

        // When no flag is pending, the previous text is returned again, which is null after any
        // take method has cleared it.
        if (timer.TryConsumePendingFlag())
        {
            if (rotationMode == IdGenerationMode.random)
            {
                currentItem = items[GameUtils.RandomIntRange(0, (int)items.Count)];
            }
            else
            {
                // The bound is checked before reading, so a counter left past the end wraps
                // instead of failing, even when reconfiguration leaves a shorter list: with 3
                // texts it reads 0, 1 and 2, then 3 resets to 0.
                if (currentIndex >= items.Count)
                {
                    currentIndex = 0;
                }

                currentItem = items[currentIndex];
                currentIndex++;
            }
        }

        return currentItem;
    }

    /// <summary>
    /// Clearing currentItem makes SelectNextItemWrap return null until the timer flags again; the
    /// other methods below follow this same pattern with a different timer call.
    /// </summary>
    public string TakeCurrentItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.RestartPending(rotationInterval);
        return result;
    }
    public string TakeCurrentAndRelease()
    {
        string result = currentItem;
        currentItem = null;
        timer.RestartPending(rotationInterval);
        return result;
    }
    public string ReleaseCurrentItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string ReleaseCurrentItemAgain()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string DetachCurrentItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetTo(rotationInterval);
        return result;
    }
    public string ReleaseCurrentItemSlot()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string ReturnCurrentItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string ReturnCurrentItemTo()
    {
        string result = currentItem;
        currentItem = null;
        timer.RestartPending(rotationInterval);
        return result;
    }
    public string ReleaseHeldItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string DetachHeldItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetTo(rotationInterval);
        return result;
    }
    public void ConfigureEllipsis(List<string> sourceItems, IdGenerationMode mode, float interval, int maxTextLength)
    {
        rotationMode = mode;
        rotationInterval = interval;
        maxLength = maxTextLength;

        // An empty source leaves the earlier list in place, although mode, interval and length
        // have already been updated.
        if ((int)sourceItems.Count > 0)
        {
            items = new List<string>();

            for (int i = 0; i < sourceItems.Count; i++)
            {
                string text = sourceItems[i];

                // Truncation keeps maxTextLength - 4 characters and adds "...", so the result is
                // at most maxTextLength - 1 long: a limit of 10 turns a 12-character text into 6
                // characters plus "...", 9 in all. Limits of 4 or less skip truncation.
                if (text != null && ((int)text.Length > maxTextLength - 4) && (maxTextLength - 4 > 0))
                {
                    text = text.Substring(0, maxTextLength - 4);

                    text += "...";

                    // These replacements apply only to truncated texts, collapse one level of
                    // doubled spaces and can shorten the text further.
                    text = text.Replace("  ", " ");
                    text = text.Replace(" ...", "...");
                }
                if (text != null && ((int)text.Length > 0))
                {
                    items.Add(text);
                }
            }

            // Setting the list to null when nothing was kept makes SelectNextItemWrap return null
            // rather than read from an empty list.
            if ((int)items.Count == 0)
            {
                items = null;
            }
        }
    }
    /// <summary>
    /// Hands the timer back through ReleaseInstance; this is the only place the instance lets go of
    /// it.
    /// </summary>
    ~ItemRotator()
    {
        global::DecayingPoolItem.ReleaseInstance(timer);
        timer = null;
    }

    public string DetachCurrentRecord()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string TakeHeldItem()
    {
        string result = currentItem;
        currentItem = null;
        timer.Restart(rotationInterval);
        return result;
    }
    public string ReturnCurrentRecord()
    {
        string result = currentItem;
        currentItem = null;
        timer.ResetWithValue(rotationInterval);
        return result;
    }
    public string TakeHeldRecord()
    {
        string result = currentItem;
        currentItem = null;
        timer.Restart(rotationInterval);
        return result;
    }
}
