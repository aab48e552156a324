/*
 * Describes one upload host as an editor asset and turns it into a JSON object of upload settings.
 * A primary asset defers to its fallback for any other priority, so a primary/fallback pair is
 * meant to be chained. The fallback link is validated separately.
 */
using SimpleJSON;
using UnityEngine;

[CreateAssetMenu(fileName = "CdnHost", menuName = "ROMANCE/Create assetCdnHost")]
public class AssetCdnHost : ScriptableObject
{
	public enum CdnPriority
	{
		primary,
		fallback
	}

	public enum CdnProtocol
	{
		ftp,
		Aws
	}

	public enum UploaderKind
	{
		App42,
		uploadtools
	}

	public CdnProtocol protocol;

	public BuildEnvironment environment;

	public CdnPriority priority;

	public UploaderKind uploaderJar;

	public string host;

	public string user;

	public string password;

	public string bucket;

	public AssetCdnHost fallback;

	public JSONObject BuildCdnCredentialsJson(string localPath, string depot, CdnPriority requestedPriority)
	{
		// Only a primary asset redirects. A fallback asset asked for primary still returns its own
		// fields.
		if (priority == CdnPriority.primary && priority != requestedPriority)
		{
			return fallback.BuildCdnCredentialsJson(localPath, depot, requestedPriority);
		}
		// The JSON keys, including "pass" for the password, are the field names of the returned
		// object.
		JSONObject jSONObject = new JSONObject();
		jSONObject.Add("localPath", localPath);
		jSONObject.Add("protocol", protocol.ToString());
		jSONObject.Add("bucket", bucket);
		jSONObject.Add("depot", depot);
		jSONObject.Add("host", host);
		jSONObject.Add("user", user);
		jSONObject.Add("pass", password);
		return jSONObject;
	}

	public bool CheckRouteHostAsset()
	{
		if (fallback == null)
		{
			// The message names the opposite of this asset's priority as the missing link.
			Debug.LogError($"Cdn host asset {base.name} has no {((priority != CdnPriority.primary) ? CdnPriority.primary : CdnPriority.fallback)}");
			return false;
		}
		if (fallback.priority == priority)
		{
			CdnPriority expectedPriority = ((priority != CdnPriority.primary) ? CdnPriority.primary : CdnPriority.fallback);
			Debug.LogError($"Cdn host asset {base.name} is a {priority} host. It must reference a {expectedPriority} one.");
			return false;
		}
		// An environment mismatch is only logged and does not change the true result.
		if (fallback.environment != environment)
		{
			Debug.LogError($"Cdn host asset {base.name} is a {environment} host. It must reference a {environment} one.");
		}
		return true;
	}
}
