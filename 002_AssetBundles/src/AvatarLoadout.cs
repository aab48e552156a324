/// <summary>
/// Step that holds the avatar configuration parsed from a command line.
/// </summary>
public class AvatarLoadout : CutsceneStep
{
    /// <summary>
    /// Moves from start to done through Advance.
    /// </summary>
    public AvatarLoadout.LoadPhase CurrentPhase;

    #region Custom Override Methods

    public override bool IsDone()
    {
        // The step counts as finished only in the done phase.
        return this.CurrentPhase == LoadPhase.done;
    }

    public override void Advance(int steps = 1)
    {
        // Ignored once the phase is done, so single steps cannot move it past done.
        if (this.IsDone() == false) { this.CurrentPhase += steps; }
    }

    public override string GetStateName()
    {
        // Gives the phase name, such as "start" or "done".
        return this.CurrentPhase.ToString();
    }

    #endregion Custom Override Methods

    public enum LoadPhase : int
    {
        start = 0,
        done,
    }

    public string ClothesSpec = "";
    public string HairSpec = "";
    public string BodySpec = "";
    public string FaceSpec = "";
    public string TrinketSpec = "";
    public string OverlaySpec = "";
    public string FallbackSpec = "";

    public AvatarLoadout(string config)
    {
        this.Type = CutsceneStep.CommandType.avatarConfig;
        // Each spec is read from config by its keyword prefix, up to the closing parenthesis.
        this.ClothesSpec = LocalizationTextParser.ExtractValueAfter(config, "clothes(", ')', true);
        this.HairSpec = LocalizationTextParser.ExtractValueAfter(config, "hair(", ')', true);
        this.FaceSpec = LocalizationTextParser.ExtractValueAfter(config, "face(", ')', true);
        this.TrinketSpec = LocalizationTextParser.ExtractValueAfter(config, "trinket(", ')', true);
        this.BodySpec = LocalizationTextParser.ExtractValueAfter(config, "body(", ')', true);
        this.OverlaySpec = LocalizationTextParser.ExtractValueAfter(config, "overlay(", ')', true);
        this.FallbackSpec = LocalizationTextParser.ExtractValueAfter(config, "fallback(", ')', true);
        // A negative NoneCode skips decoding. Zero decodes with an empty replacement, and a
        // positive code uses "+" plus the code, so 5 gives "+5". FallbackSpec is never decoded.
        if (CutsceneStep.NoneCode >= 0)
        {
            string empty = "";
            if (CutsceneStep.NoneCode > 0) { empty = "+" + CutsceneStep.NoneCode; }
            this.ClothesSpec = LocalizationTextParser.DecodeValue(this.ClothesSpec, empty);
            this.HairSpec = LocalizationTextParser.DecodeValue(this.HairSpec, empty);
            this.TrinketSpec = LocalizationTextParser.DecodeValue(this.TrinketSpec, empty);
            this.BodySpec = LocalizationTextParser.DecodeValue(this.BodySpec, empty);
            this.OverlaySpec = LocalizationTextParser.DecodeValue(this.OverlaySpec, empty);
            this.FaceSpec = LocalizationTextParser.DecodeValue(this.FaceSpec, empty);
        }
    }

    public override bool IsAtTarget()
    {
        // Compares the phase's integer value with base.target2, so start matches 0 and done
        // matches 1.
        return (int)this.CurrentPhase == base.target2;
    }

    public override bool IsBlocking()
    {
        return false;
    }
}
