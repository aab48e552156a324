/*
 * Holds a SimpleJSON object, an outcome and two texts that start empty.
 */
using SimpleJSON;

public class ProfileRecord
{
    public JSONObject data;
    public OperationOutcome outcome;
    public string primaryText = "";
    public string secondaryText = "";
}
