/*
 * The defaultLang step of a story script: names, in id(...), the language that untagged story
 * text is written in. Reading the step makes it the story's default language, the slot that
 * LocalizationTextParser.SplitLanguageText files text without a language marker under. The step
 * itself never blocks and goes from start to done.
 */
using UnityEngine;

public class DefaultLangStep : CutsceneStep {

	/// <summary>
	/// Language of untagged story text; SceneStoryManager restores it from the story save.
	/// </summary>
	public static LanguageCode DefaultLanguage = LanguageCode.en;

	public enum StepState { start, done };
	public StepState CurrentState;

	/// <summary>
	/// Language named by the step, or null when it names none.
	/// </summary>
	public string Language;

	public override void Advance( int amount = 1 ) {
		if( !IsDone() ) {
			CurrentState += amount;
		}
	}

	public override bool IsBlocking() {
		return false;
	}

	public override bool IsAtTarget() {
		return (int)CurrentState == target2;
	}

	public override string GetStateName() {
		return CurrentState.ToString();
	}

	public override bool IsDone() {
		return CurrentState == StepState.done;
	}

	public DefaultLangStep( string data ) {
		Type = CommandType.defaultLang;
		Language = LocalizationTextParser.ExtractValueAfter( data, "id(", ')', true );
		if( Language != null && Language.Length > 0 ) {
			DefaultLanguage = LanguageManager.FromString( Language );
		}
	}
}
