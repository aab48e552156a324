/*
 * One character of the lounge, built by the lobby from a lounge group's character registry: the
 * character's name (its NPC id), the environment (wardrobe) it belongs to, and the looks offered
 * for it, one SessionState per eligible shop offer.
 *
 * The lounge pieces read these values under several names; every name below stands for the same
 * stored value.
 */
using System.Collections.Generic;

public class LoungeCharacter
{
	public string Name;
	public int EnvironmentIndex = -1;
	public List<SessionState> Looks = new List<SessionState>();

	public string CharacterId { get { return Name; } set { Name = value; } }
	public string NpcName { get { return Name; } set { Name = value; } }
	public int WardrobeIndex { get { return EnvironmentIndex; } set { EnvironmentIndex = value; } }

	public List<SessionState> Skins { get { return Looks; } }
	public List<SessionState> Choices { get { return Looks; } }
	public List<SessionState> lookOptions { get { return Looks; } }
}
