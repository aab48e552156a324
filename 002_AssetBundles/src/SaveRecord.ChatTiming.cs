/*
 * Timing of a chat record on screen, used by StoryChatManager: how long the typing indicator of
 * the message stays before the bubble is posted (the caller waits this long, then half as long
 * again after posting).
 */
public partial class SaveRecord
{
    /// <summary>
    /// Seconds the message types for: a short base plus a share per character of Primary, scaled
    /// by the chat speed and kept between 0.5 s and 3 s. Offscreen messages take no time.
    /// </summary>
    public float ComputeFooterWidth(TransitionSpeed speed)
    {
        if (speed == TransitionSpeed.offscreen)
        {
            return 0f;
        }
        float perCharacter = 0.04f;
        if (speed == TransitionSpeed.slow)
        {
            perCharacter = 0.06f;
        }
        else if (speed == TransitionSpeed.fast)
        {
            perCharacter = 0.02f;
        }
        int length = (Primary == null) ? 0 : Primary.Length;
        float seconds = 0.5f + length * perCharacter;
        if (seconds > 3f)
        {
            seconds = 3f;
        }
        return seconds;
    }
}
