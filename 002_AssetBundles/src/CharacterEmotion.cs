/// <summary>
/// Twenty-seven emotions, from neutral (0, the default) to hysterics (26); count equals 27, so it
/// can bound emotion-indexed data.
/// </summary>
public enum CharacterEmotion
{
	neutral,
	smile,
	laugh,
	sadness,
	fear,
	anger,
	disgust,
	flirt,
	surprise,
	drunk,
	disappointment,
	scream,
	regret,
	hypnosis,
	irony,
	shy,
	cry,
	eyeroll,
	thinking,
	skeptical,
	intense,
	embarrassment,
	despair,
	sleep,
	sabotage,
	bloodytears,
	hysterics,

    count
};
