/// <summary>
/// Resolves a name (a story variable or a saved code) to an integer index. Returns false, with
/// value set to its default, when the name can't be resolved.
/// </summary>
public interface IIndexResolver
{
	bool TryResolveIndex(string name, out int value);
}
