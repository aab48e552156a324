/// <summary>
/// Sibling index the overlay pivot of a story NPC is moved to (a stored int of 0 or more);
/// unchanged leaves it in place.
/// </summary>
public enum StoryNpcOverlayComponentHierarchyPosition
{
    unchanged = -1
}
