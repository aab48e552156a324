/// <summary>
/// Holds three lists of sound effect, music and ambient clips and registers itself with the shared
/// AudioManager during Awake, but only when DisplayTuning.IsEnabledFlagG returns true, the manager
/// is initialized and at least one list has a clip. OnDestroy unregisters when the manager is
/// initialized and a list has a clip. The bundle name and folder index change only through
/// SaveSceneAndAssetBundleName and are read back through the two getters.
/// </summary>
public class AudioContainer : UnityEngine.MonoBehaviour
{
	//----------------Fields----------------
	private string assetBundleName = "";
	public System.Collections.Generic.List<UnityEngine.AudioClip> sfxList;
	public System.Collections.Generic.List<UnityEngine.AudioClip> musicList;
	public System.Collections.Generic.List<UnityEngine.AudioClip> ambientList;
	private int assetBundleFolderIndex;
	//----------------Methods---------------
	private void Awake ()
	{
		if (DisplayTuning.IsEnabledFlagG ()) {
			if (AudioManager.IsInitialized ()) {
				if (sfxList.Count > 0 || musicList.Count > 0 || ambientList.Count > 0) {
					AudioManager.SharedInstance.RegisterAudioContainer (this);
				}
			}
		}
	}
	public string GetAssetBundleName ()
	{
		return assetBundleName;
	}
	public void SaveSceneAndAssetBundleName (string bundleName, int folderIndex)
	{
		assetBundleName = bundleName;
		assetBundleFolderIndex = folderIndex;
	}
	public int GetAssetBundleFolderIndex ()
	{
		return assetBundleFolderIndex;
	}
	private void OnDestroy ()
	{
		if (AudioManager.IsInitialized ()) {
			if (sfxList.Count > 0 || musicList.Count > 0 || ambientList.Count > 0) {
				AudioManager.SharedInstance.UnregisterAudioContainer (this);
			}
		}
	}
	private void Start ()
	{
	}
}
