/*
 * Leaving the avatar screen: once the leave event has been sent, the avatar pack bundles the
 * next screen no longer needs are freed and the screen is hidden (its OnDisable then pops the
 * screen stack).
 */
using System.Collections;
using UnityEngine;

public partial class SceneAvatarManager : MonoBehaviour
{
	/// <summary>
	/// Waits one frame so the listeners of the leave event run first, then frees the unused avatar
	/// packs while the screen underneath is still known and hides this screen.
	/// </summary>
	private IEnumerator FetchAvatarCollectionsRoutine()
	{
		yield return null;
		DestroyUnusedAvatarPackAssets();
		Hide();
	}
}
