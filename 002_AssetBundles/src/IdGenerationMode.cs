/// <summary>
/// Chooses between random and incremental ids; random is 0 and therefore the default.
/// </summary>
public enum IdGenerationMode
{
    random = 0,
    incremental = 1
}
