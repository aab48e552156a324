/*
 * Script lines become cutscene step objects, each parsed once in its constructor from inline
 * "key(value)" tokens: avatar copying, scene moves with optional sound and music, achievement
 * unlocks, and screen fades. Each command keeps a stage enum that the shared CutsceneStep members
 * read and move forward: Advance adds steps until the stage reaches done, IsAtTarget compares the
 * stage's integer value with target2, and IsBlocking is always false. A separate loader polls the
 * asset bundle manager until a named bundle is either loaded or has failed. A serializable wrapper
 * holds a list of chapter asset pack entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Sets avatar appearance: which parts to copy and how to sync, all fixed when the line is parsed.
/// </summary>
public class AvatarCommand : CutsceneStep {
    public enum AvatarStage {
        start,
        done
    }

    public AvatarStage Stage;
    public int Id9;
    public bool AutoSync;
    public bool AutoSuffix;
    public bool SyncBodyFace;
    public bool UpdateLobbyIndex;
    public bool CopyHair;
    public bool CopyFace;
    public bool CopyBody;
    public bool CopyClothes;
    public bool CopyTrinket;
    public bool CopyOverlay;

    public override bool IsBlocking()
        { return false; }

    public override bool IsDone()
    { return Stage == AvatarStage.done; }


    public AvatarCommand(string line) {
        Type = CommandType.setAvatar;
        // Id9 is always parsed from "id(...)", whether or not that token is present.
        Id9 = LocalizationTextParser.ParseFirstInt(line, "id(", ')', true);
        if (line.Contains("autosync(")) {
            // Each optional flag turns true only when its token holds exactly 1, and stays false
            // when the token is missing.
            AutoSync = LocalizationTextParser.ParseFirstInt(line, "autosync(", ')', true) == 1;
        }
        if (line.Contains("autosuffix(")) {
            AutoSuffix = LocalizationTextParser.ParseFirstInt(line, "autosuffix(", ')', true) == 1;
        }
        if (line.Contains("syncbodyface(")) {
            SyncBodyFace = LocalizationTextParser.ParseFirstInt(line, "syncbodyface(", ')', true) == 1;
        }
#pragma warning disable CS0618
        // Each copy entry sets at most one flag because the checks are chained; for example
        // "copy(hair,trinket)" sets CopyHair and CopyTrinket.
        List<string> nns = LocalizationTextParser.SplitList(line, "copy(", ')', true);
        for (int i = 0; i < nns.Count; i++) {
            if (nns[i].Contains("hair")) {
                CopyHair = true;
            } else if (nns[i].Contains("body")) {
                CopyBody = true;
            } else if (nns[i].Contains("clothes")) {
                CopyClothes = true;
            } else if (nns[i].Contains("face")) {
                CopyFace = true;
            } else if (nns[i].Contains("trinket")) {
                CopyTrinket = true;
            } else if (nns[i].Contains("overlay")) {
                CopyOverlay = true;
            }
        }

        // Face and body are always copied together, so "copy(face)" also sets CopyBody.
        if (CopyFace || CopyBody) {
            CopyFace = CopyBody = true;
        }

        if (line.Contains("updatelobbyindex(")) {
            UpdateLobbyIndex = LocalizationTextParser.ParseFirstInt(line, "updatelobbyindex(", ')', true) == 1;
        }

#pragma warning restore CS0618
    }


    public override bool IsAtTarget() { return (int)Stage == target2; }
    public override string GetStateName() { return Stage.ToString(); }
    /// <summary>
    /// Stage moves by the integer offset of the enum; once done it no longer changes.
    /// </summary>
    public override void Advance(int steps = 1) { if (!IsDone()) Stage += steps; }

}
namespace AssetBundles{
	/// <summary>
	/// Waits for a named asset bundle by polling the manager until it returns either a handle or an
	/// error message.
	/// </summary>
	public class AssetBundleLoadOperation : AsyncLoadEnumerator{
		public string BundleName;
		protected string ErrorMessage;
		protected AssetBundleHandle Bundle;


		public override bool IsDone(){
			// A failure counts as finished: the error is logged and the operation ends with no
			// bundle.
			if (Bundle == null && ErrorMessage != null){
				Debug.LogError("AssetBundleEmptyOperation: " + ErrorMessage);
				return true;
			}
			return Bundle != null;
		}


		/// <summary>
		/// Returns true while still waiting; once a bundle or an error has been stored, the manager
		/// is no longer queried and false is returned.
		/// </summary>
		public override bool HasReachedThreshold(){
			if (Bundle != null || ErrorMessage != null)
				return false;
			// The manager fills ErrorMessage through the out parameter, and the next poll sees it.
			Bundle = AssetBundleManager.GetLoadedAssetBundle(BundleName, out ErrorMessage);
			if (Bundle != null)
				return false;
			return true;
		}

		public AssetBundleLoadOperation(string assetBundleName) { BundleName = assetBundleName; }


		/// <summary>
		/// True only on failure: no bundle and an error recorded.
		/// </summary>
		public override bool IsReady() { return Bundle == null && ErrorMessage != null; }
		public override string GetLoadingText() { return BundleName; }

	}
}
/// <summary>
/// Serializable container so a list of chapter asset pack entries can be stored as one object.
/// </summary>
[Serializable]
public class StoryChapterAssetPackInfoList{
    public List<StoryChapterAssetPackInfo> items;
}
/// <summary>
/// Moves the scene to a named position at a chosen speed, with optional sound, music, next speaker
/// and wait.
/// </summary>
public class MoveCommand : CutsceneStep {
    public enum MoveStage {
        startMove,
        done
    }

    public MoveStage Stage;
    public ScreenSide Position;
    public TextSpeed Speed = TextSpeed.normal;
    public CharacterKind NextSpeaker;
    public bool SfxLoop;
    public bool IsInstant;
    /// <summary>
    /// Stays -1 when the line has no wait token.
    /// </summary>
    public float WaitSeconds = -1f;

    public string Music = "";
    public string Sfx = "";


    public MoveCommand(string line) {
        Type = CommandType.environmentMove;
        Position = StoryEnvironmentManager.StringToStoryEnvironmentPosition(LocalizationTextParser.ExtractValueAfter(line, "pos(", ')', true));
#pragma warning disable CS0618
        // Tokens are found by substring, so "speed" would also match inside longer words on the
        // line.
        if (line.Contains("speed")) {
            Speed = StoryEnvironmentManager.StringToStoryEnvironmentMoveSpeed(LocalizationTextParser.ExtractValueAfter(line, "speed(", ')', true));
        }
        if (line.Contains("next")) {
            string s = LocalizationTextParser.ExtractValueAfter(line, "next(", ')', true);
            // NextSpeaker keeps its default unless the value equals the player or npc enum name
            // exactly.
            if (s.Equals(CharacterKind.player.ToString())) {
                NextSpeaker = CharacterKind.player;
            } else if (s.Equals(CharacterKind.npc.ToString())) {
                NextSpeaker = CharacterKind.npc;
            }
        }
#pragma warning restore CS0618
        if (line.Contains("sfx")) {
            Sfx = LocalizationTextParser.ExtractValueAfter(line, "sfx(", ')', true);
        }
        // The sfx check above is also true when only "sfxloop(" is present, since "sfx" is a
        // prefix of it.
        if (line.Contains("sfxloop")) {
            SfxLoop = LocalizationTextParser.ParseFirstInt(line, "sfxloop(", ')', true) == 1;
        }
        if (line.Contains("mus")) {
            Music = LocalizationTextParser.ExtractValueAfter(line, "mus(", ')', true);
        }
        if (line.Contains("wait")) {
            WaitSeconds = LocalizationTextParser.ParseFirstFloat(line, "wait(", ')', true);
            // The parsed wait is multiplied by whatever GetDurationMultiplier returns from the debug
            // settings; for example, wait(2) with a result of 0.5 gives 1 second.
            WaitSeconds *= AppManager.Instance.debugSettings.GetDurationMultiplier();
        }
    }

    public override bool IsBlocking()
        { return false; }

    public override bool IsDone()
    { return Stage == MoveStage.done; }

    
    public override bool IsAtTarget() { return (int)Stage == target2; }
    public override string GetStateName() { return Stage.ToString(); }
    public override void Advance(int steps = 1) { if (!IsDone()) Stage += steps; }

}
/// <summary>
/// Unlocks an achievement given by id, with an optional token and a list of bit indices; it steps
/// through start, delay, waitingForBackend and done.
/// </summary>
public class AchievementCommand : CutsceneStep {
    public enum AchievementStage
    {
        start,
        delay,
        waitingForBackend,
        done
    }


    public AchievementStage Stage;
    public string AchievementId = "";
    public string Token = "";
    /// <summary>
    /// Stays an empty list when the line has no isbitset token.
    /// </summary>
    public List<int> BitIndices = new List<int>();


    public AchievementCommand(string line){
        Type = CommandType.achievementUnlock;
        if (line.Contains("id")){
            AchievementId = LocalizationTextParser.ExtractValueAfter(line, "id(", ')', true);
        }
        if (line.Contains("token")){
            Token = LocalizationTextParser.ExtractValueAfter(line, "token(", ')', true);
        }
        if (line.Contains("isbitset")){
            BitIndices = LocalizationTextParser.ParseIntListSafe(line, "isbitset(", ')', true);
        }

    }

    public override bool IsDone()
        { return Stage == AchievementStage.done; }
    public override bool IsBlocking()
        { return false; }

    public override bool IsAtTarget() { return (int)Stage == target2; }
    public override string GetStateName() { return Stage.ToString(); }
    public override void Advance(int steps = 1) { if (!IsDone()) Stage += steps; }

}
/// <summary>
/// Fades the screen over a duration, with an optional color, sound and music.
/// </summary>
public class FadeCommand : CutsceneStep {
    public enum FadeStage
    {
        fadeIn,
        done
    }

    public FadeStage Stage;
    public float Duration = 1f;
    public string Music = "";
    public string Sfx = "";
    public bool IsInstant;
    public bool SfxLoop;
    public string FadeColor = "black";

    public FadeCommand(string line){
        Type = CommandType.environmentFadeSrc;
        if (line.Contains("time")){
            Duration = LocalizationTextParser.ParseFirstFloat(line, "time(", ')', true);
        }
        // The debug scale is always applied, including to the 1-second default when no time token
        // is given.
        Duration *= AppManager.Instance.debugSettings.GetDurationMultiplier();
        if (line.Contains("sfx")) {
            Sfx = LocalizationTextParser.ExtractValueAfter(line, "sfx(", ')', true);
        }
        if (line.Contains("sfxloop")) {
            SfxLoop = LocalizationTextParser.ParseFirstInt(line, "sfxloop(", ')', true) == 1;
        }
        if (line.Contains("mus")) {
            Music = LocalizationTextParser.ExtractValueAfter(line, "mus(", ')', true);
        }
        // "fade(" takes priority; "color(" is read only when the line has no "fade" text at all,
        // and the first list entry becomes the color.
        if (line.Contains("fade")){
            List<string> fadeValues = LocalizationTextParser.SplitList(line, "fade(", ')', true);
            if (fadeValues.Count > 0){
                FadeColor = fadeValues[0];
                // The early returns end the constructor; FadeColor stays "black" when the chosen
                // list is empty.
                return;
            }
        }else if (line.Contains("color")){
            List<string> colorValues = LocalizationTextParser.SplitList(line, "color(", ')', true);
            if (colorValues.Count > 0){
                FadeColor = colorValues[0];
                return;
            }
        }else{
            FadeColor = "black";
        }
    }


    public override void Advance(int steps = 1) { if (!IsDone()) Stage += steps; }
    public override bool IsAtTarget() { return (int)Stage == target2; }
    public override string GetStateName() { return Stage.ToString(); }
    public override bool IsBlocking()
        { return false; }
    public override bool IsDone()
        { return Stage == FadeStage.done; }

}
