/*
 * A font size used when the screen's height over width is above aspectRatio.
 */
using System;

[Serializable]
public class ScreenAspectRatioAndTextSize
{
    public float aspectRatio;
    public float fontSize;
}
