/// <summary>
/// Flags of an avatar component: none, or a clothes/trinket whose hierarchy varies with the
/// other worn parts.
/// </summary>
public enum ClothesFlags
{
    none,
    flagVariableClothesHierarchy
}
