/// <summary>
/// Parses one scripted environment-set command string into the settings a cutscene needs to change
/// the background, then tracks the step's progress through an ordered phase sequence. The
/// constructor reads each keyword(...) group with LocalizationTextParser and fills a default when a
/// keyword is absent. It then scales both transition times by the debug time multiplier. After
/// construction the fields are only read, while the runtime calls Advance and checks IsAtTarget and
/// IsDone against the enum ordinal, so the order of EnvironmentSetPhase members is part of the
/// contract.
/// </summary>
public class StoryStepEnvironmentSet : CutsceneStep
{
    // an enum to represent our scripted sequence
    public enum EnvironmentSetPhase
    {
        /// <summary>
        /// Advance adds integers to this enum, so phases run in declaration order and done must
        /// stay the last member; inserting a member shifts every later ordinal that IsAtTarget
        /// compares.
        /// </summary>
        start,
        changeEnvironment,
        changeEnvironmentVideoPrepared,
        attemptToShowAd,
        showingAd,
        showRemoveAdsOffer,
        waitingForRemoveAdsOfferResponse,
        done
    };

    // our sequence state variable
    public StoryStepEnvironmentSet.EnvironmentSetPhase CurrentPhase;

    /// <summary>
    /// Filled from the pos(...) and posv(...) groups through StoryEnvironmentManager's converters;
    /// what an absent group yields is decided by those converters.
    /// </summary>
    public ScreenSide Position;
    public VerticalPosition VerticalPosition;
    public ActivatorLabels Fade;
    /// <summary>
    /// Stays null unless the command has a zoom( group.
    /// </summary>
    public PopupScale Zoom;

    /// <summary>
    /// Taken from the id(...) group.
    /// </summary>
    public string Id11 = "";

    /// <summary>
    /// These initial values do not survive the constructor: it always overwrites both times and
    /// then scales them by the debug multiplier.
    /// </summary>
    public float TransitionInTime = 1.5f;
    public float TransitionOutTime = 1.5f;

    public bool SfxLoop;
    public bool MusicLoop;
    public bool Refresh;
    public float Flip;

    /// <summary>
    /// Set only when a morph( group is present; otherwise MorphStyle keeps the enum default and
    /// speed and strength stay 0.
    /// </summary>
    public TransitionEffect MorphStyle;
    public float MorphSpeed;
    public float MorphStrength;

    public string Music = "";
    public string Ambience = "";
    public string Sfx = "";

    /// <summary>
    /// Each layer list is replaced, not appended to, by its parsed group, and stays empty when its
    /// group is absent.
    /// </summary>
    public System.Collections.Generic.List<string> LayersToShow = new System.Collections.Generic.List<string>();
    public System.Collections.Generic.List<string> LayersToHide = new System.Collections.Generic.List<string>();

    /// <summary>
    /// Replaced by the flags(...) contents when present, empty otherwise.
    /// </summary>
    public System.Collections.Generic.List<string> Flags = new System.Collections.Generic.List<string>();

    public StoryStepEnvironmentSet(string command)
    {
        Type = CutsceneStep.CommandType.environmentSet;

        Id11 = LocalizationTextParser.ExtractValueAfter(command, "id(", ')', true);
        Position = StoryEnvironmentManager.StringToStoryEnvironmentPosition(LocalizationTextParser.ExtractValueAfter(command, "pos(", ')', true));
        VerticalPosition = StoryEnvironmentManager.StringToStoryEnvironmentPositionVertical(LocalizationTextParser.ExtractValueAfter(command, "posv(", ')', true));

        Fade = new ActivatorLabels();
        // fade takes precedence over color because both fill the same Fade labels; with neither
        // keyword the pair defaults to black/black. The tests are substring matches on fade( and color(.
        if (command.Contains("fade("))
        {
            System.Collections.Generic.List<string> fadeParams = LocalizationTextParser.SplitList(command, "fade(", ')', true);
            if (fadeParams.Count != 0)
            {
                Fade.PrimaryLabel = fadeParams[0];
            }

            // One value fills both labels, so fade(white) gives white/white, and two values give
            // primary then secondary; zero, or three or more, only log, and any label not set
            // keeps its default.
            if (fadeParams.Count == 1)
            {
                Fade.SecondaryLabel = Fade.PrimaryLabel;
            }
            else if (fadeParams.Count == 2)
            {
                Fade.SecondaryLabel = fadeParams[1];
            }
            else
            {
                GameUtils.LogDebugIfOn("StoryStepEnvironmentSet - invalid number of fade params.");
            }
        }
        else if (command.Contains("color("))
        {
            System.Collections.Generic.List<string> colorParams = LocalizationTextParser.SplitList(command, "color(", ')', true);
            if (colorParams.Count != 0)
            {
                Fade.PrimaryLabel = colorParams[0];
            }

            // Same one-or-two rule as fade, applied to the color group.
            if (colorParams.Count == 1)
            {
                Fade.SecondaryLabel = Fade.PrimaryLabel;
            }
            else if (colorParams.Count == 2)
            {
                Fade.SecondaryLabel = colorParams[1];
            }
            else
            {
                GameUtils.LogDebugIfOn("StoryStepEnvironmentSet - invalid number of color params.");
            }
        }
        else
        {
            Fade.PrimaryLabel = "black";
            Fade.SecondaryLabel = "black";
        }

        if (command.Contains("flags("))
        {
            Flags = LocalizationTextParser.SplitList(command, "flags(", ')', true);
        }

        // The three show keywords are checked in this order and each replaces LayersToShow, so
        // when several appear the last matching one, layershow, wins.
        if (command.Contains("layers("))
        {
            LayersToShow = LocalizationTextParser.SplitList(command, "layers(", ')', true);
        }

        if (command.Contains("layer("))
        {
            LayersToShow = LocalizationTextParser.SplitList(command, "layer(", ')', true);
        }

        if (command.Contains("layershow"))
        {
            LayersToShow = LocalizationTextParser.SplitList(command, "layershow(", ')', true);
        }

        if (command.Contains("layerhide"))
        {
            LayersToHide = LocalizationTextParser.SplitList(command, "layerhide(", ')', true);
        }

        if (command.Contains("zoom("))
        {
            Zoom = new PopupScale();
            // zoom(1.2) gives ScaleX = ScaleY = 1.2, and zoom(1.2,0.8) sets them separately; any
            // other count logs, leaving ScaleY (and ScaleX when empty) at PopupScale's defaults.
            System.Collections.Generic.List<float> zoomParams = LocalizationTextParser.ParseFloatListSimple(command, "zoom(", ')', true);
            if (zoomParams.Count != 0)
            {
                Zoom.ScaleX = zoomParams[0];
            }

            if (zoomParams.Count == 1)
            {
                Zoom.ScaleY = Zoom.ScaleX;
            }
            else if (zoomParams.Count == 2)
            {
                Zoom.ScaleY = zoomParams[1];
            }
            else
            {
                GameUtils.LogDebugIfOn("StoryStepEnvironmentSet - invalid number of zoom params.");
            }
        }

        if (command.Contains("time"))
        {
            // time(2) gives 2 in and 2 out, and time(1,3) gives 1 in and 3 out; the presence test
            // is for time, while values are read only from time(.
            System.Collections.Generic.List<float> timeParams = LocalizationTextParser.ParseFloatListSimple(command, "time(", ')', true);
            if (timeParams.Count != 0)
            {
                TransitionInTime = timeParams[0];
            }

            if (timeParams.Count == 1)
            {
                TransitionOutTime = TransitionInTime;
            }
            else if (timeParams.Count == 2)
            {
                TransitionOutTime = timeParams[1];
            }
            else
            {
                GameUtils.LogDebugIfOn("StoryStepEnvironmentSet - invalid number of time params.");
            }
        }
        else
        {
            // Reset explicitly so the scaling below starts from 1.5 both ways.
            TransitionInTime = TransitionOutTime = 1.5f;
        }

        // Applied to defaults and parsed values alike, so if the multiplier is 2 a default
        // transition becomes 3 seconds.
        TransitionInTime *= AppManager.Instance.debugSettings.GetTimeMultiplier(1.0f);
        TransitionOutTime *= AppManager.Instance.debugSettings.GetTimeMultiplier(1.0f);

        if (command.Contains("sfx"))
        {
            Sfx = LocalizationTextParser.ExtractValueAfter(command, "sfx(", ')', true);
        }

        if (command.Contains("sfxloop"))
        {
            // Only an explicit 1 turns looping on and any other parsed value leaves it false;
            // musloop and refresh below follow the same rule.
            SfxLoop = (LocalizationTextParser.ParseFirstInt(command, "sfxloop(", ')', true) == 1);
        }

        if (command.Contains("amb"))
        {
            Ambience = LocalizationTextParser.ExtractValueAfter(command, "amb(", ')', true);
        }

        if (command.Contains("mus"))
        {
            Music = LocalizationTextParser.ExtractValueAfter(command, "mus(", ')', true);
        }

        if (command.Contains("musloop"))
        {
            MusicLoop = (LocalizationTextParser.ParseFirstInt(command, "musloop(", ')', true) == 1);
        }

        if (command.Contains("refresh"))
        {
            Refresh = (LocalizationTextParser.ParseFirstInt(command, "refresh(", ')', true) == 1);
        }

        if (command.Contains("flip"))
        {
            // Parsed as a float and left at 0 when the keyword is absent.
            Flip = LocalizationTextParser.ParseFirstFloat(command, "flip(", ')', true);
        }

        if (command.Contains("morph("))
        {
            System.Collections.Generic.List<string> morphParams = LocalizationTextParser.SplitList(command, "morph(", ')', true);
            // If the first entry still contains a parenthesis, the list is treated as having no
            // parameters, so the defaults below apply.
            if (morphParams.Count >= 1 && morphParams[0].Contains("("))
            {
                morphParams.Clear();
            }

            // style
            if (morphParams.Count >= 1)
            {
                MorphStyle = EnvironmentMorphManager.StringToStoryEnvironmentMorphStyle(morphParams[0]);
            }
            else
            {
                // With no usable parameters the style is dissolve, and speed and strength stay 0.
                MorphStyle = TransitionEffect.dissolve;
            }

            // speed
            if (morphParams.Count >= 2)
            {
                try
                {
                    // A value that fails to convert is logged, MorphSpeed keeps its previous value
                    // and construction continues.
                    MorphSpeed = (float)System.Convert.ToDouble(morphParams[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }

            // strength
            if (morphParams.Count >= 3)
            {
                try
                {
                    // Same handling as speed: on failure MorphStrength keeps its previous value.
                    MorphStrength = (float)System.Convert.ToDouble(morphParams[2], System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.Exception e)
                {
                    GameUtils.LogException3(e);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for every instance, whatever the command held.
    /// </summary>
    public override bool IsBlocking()
    {
        return false;
    }

    /// <summary>
    /// Adds steps to the phase ordinal, so from start with steps = 2 the phase becomes
    /// changeEnvironmentVideoPrepared; a step already at done is not moved.
    /// </summary>
    public override void Advance(int steps = 1)
    {
        if (!IsDone())
        {
            CurrentPhase += steps;
        }
    }

    public override bool IsAtTarget()
    {
        // Compares the phase ordinal with the integer target2, so changeEnvironment matches a
        // target2 of 1.
        return (int)CurrentPhase == target2;
    }

    public override string GetStateName()
    {
        // Returns the enum member name, such as showingAd.
        return CurrentPhase.ToString();
    }

    // determine if this step is completed
    public override bool IsDone()
    {
        return CurrentPhase == EnvironmentSetPhase.done;
    }
}
