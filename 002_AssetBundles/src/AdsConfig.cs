/// <summary>
/// The LevelPlay app key and the rewarded ad unit that AdsManagerLP starts the
/// SDK and its ad with. They are settings (environment variables LEVELPLAY_APP_KEY and
/// LEVELPLAY_REWARDED_AD_UNIT_ID), since the keys belong to
/// the dashboard account a build is made for; unset, they fall back to plain names.
/// </summary>
public static class AdsConfig
{
	public static string AppKey
	{
		get { return Setting("LEVELPLAY_APP_KEY", "levelplay-app"); }
	}

	public static string RewardedAdUnitId
	{
		get { return Setting("LEVELPLAY_REWARDED_AD_UNIT_ID", "rewarded-video"); }
	}

	static string Setting(string name, string fallback)
	{
		string value = System.Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}
}
