/// <summary>
/// Looks up a name as an integer story variable: it fails with zero for an empty or null name, or
/// for a non-integer variable.
/// </summary>
public class IntParseRules : IIndexResolver
{
	public bool TryResolveIndex(string variableName, out int value)
	{
		value = 0;
		if (variableName == null || variableName.Length == 0)
		{
			return false;
		}
		if (!StoryVariables.IsIntVariable(variableName))
		{
			return false;
		}
		value = StoryVariables.GetIntOrZero(variableName);
		return true;
	}
}
