/// <summary>
/// Two character events, numbered 0 and 1; characterTransition is the default.
/// </summary>
public enum CharacterEventKind
{
	characterTransition,
	characterAcknowledge
}
