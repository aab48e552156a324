/// <summary>
/// Which side speaks next after an environment move: the player character or a non-player one.
/// The names are matched against the command text, so they stay lower case.
/// </summary>
public enum CharacterKind
{
	player,
	npc
}
