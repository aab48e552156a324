/*
 * Stub component whose IsSteamAvailable always returns false and whose Start does nothing.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
	public static bool IsSteamAvailable
	{
		get { return false; }
	}

	void Start()
	{
	}
}
