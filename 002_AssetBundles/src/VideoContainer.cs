/*
 * Holds a serialized list of video clips plus a bundle name and folder index for them, and joins
 * or leaves the video manager's registry along with the component's lifetime. Every setter writes
 * both private fields together and every getter returns one of them unchanged, so any setter
 * followed by any getter of the same kind sees the same value. Awake registers the component only
 * if the manager reports itself initialized at that moment, and OnDestroy unregisters under the
 * same check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class VideoContainer : MonoBehaviour
{
    /// <summary>
    /// Public, so Unity serializes it and it can be filled in the Inspector; nothing in this class
    /// reads or changes it, so it may be null or empty.
    /// </summary>
    public List<VideoClip> clipList;

    /// <summary>
    /// Starts empty until one of the setters runs; setters accept null, so the name getters can
    /// return null.
    /// </summary>
    private string assetBundleName = "";
    /// <summary>
    /// Defaults to 0, which cannot be told apart from an explicit folder index of 0; setters store
    /// any int, negative ones included.
    /// </summary>
    private int assetBundleFolderIndex = 0;

    /// <summary>
    /// Overwrites both fields in one call, with no checks, and the last setter called wins
    /// whichever of the same-bodied setters it is: SetAssetBundleInfo("videos", 2) followed by
    /// UpdateAssetBundleInfo("intro", 5) leaves "intro" and 5.
    /// </summary>
    public void SetAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public void ApplyAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    /// <summary>
    /// Returns the stored folder index; every int getter in this class reads the same field, so
    /// they always agree.
    /// </summary>
    public int GetBundleIndexValue()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexStored()
    {
        return assetBundleFolderIndex;
    }

    /// <summary>
    /// Returns the stored name as-is, which is empty before any setter runs and null if a setter
    /// was given null.
    /// </summary>
    public string ReadBundleName()
    {
        return assetBundleName;
    }

    public string FetchBundleName()
    {
        return assetBundleName;
    }

    public string GetAssetBundleName()
    {
        return assetBundleName;
    }

    public int GetBundleIndexCurrent()
    {
        return assetBundleFolderIndex;
    }

    public string LookupBundleName()
    {
        return assetBundleName;
    }

    public string QueryBundleName()
    {
        return assetBundleName;
    }

    public void AssignAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string PeekBundleName()
    {
        return assetBundleName;
    }

    public int GetAssetBundleFolderIndex()
    {
        return assetBundleFolderIndex;
    }

    public void UpdateAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexLocal()
    {
        return assetBundleFolderIndex;
    }

    /// <summary>
    /// Despite the scene in its name, this stores only the bundle name and folder index, exactly
    /// like the other setters.
    /// </summary>
    public void SaveSceneAndAssetBundleName(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }


    public int GetBundleIndexRaw()
    {
        return assetBundleFolderIndex;
    }

    public void ReplaceAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexCached()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexCopy()
    {
        return assetBundleFolderIndex;
    }

    public void StoreAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexBase()
    {
        return assetBundleFolderIndex;
    }

    public void ChangeAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexFull()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexSource()
    {
        return assetBundleFolderIndex;
    }

    /// <summary>
    /// Returns the field unchanged; it is 0 only when it was never set or was set to 0.
    /// </summary>
    public int GetBundleIndexOrZero()
    {
        return assetBundleFolderIndex;
    }

    public string GetBundleNameBase()
    {
        return assetBundleName;
    }

    public void ResetAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexForScene()
    {
        return assetBundleFolderIndex;
    }

    public string ObtainBundleName()
    {
        return assetBundleName;
    }

    public int GetBundleIndexForClip()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexNumber()
    {
        return assetBundleFolderIndex;
    }

    public void RefreshAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public void CommitAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexOrDefault()
    {
        return assetBundleFolderIndex;
    }

    public string ReturnBundleName()
    {
        return assetBundleName;
    }

    public void BindAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string GetBundleNameForScene()
    {
        return assetBundleName;
    }

    public int GetBundleIndexTotal()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexPrimary()
    {
        return assetBundleFolderIndex;
    }

    public void PublishAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string GetBundleNameForClip()
    {
        return assetBundleName;
    }

    public int GetBundleIndexSecondary()
    {
        return assetBundleFolderIndex;
    }

    public void ForceAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string GetBundleNameCached()
    {
        return assetBundleName;
    }

    /// <summary>
    /// Unregisters only when the manager reports itself initialized at destroy time; if it does
    /// not, nothing is sent and any earlier registration is left to the manager.
    /// </summary>
    private void OnDestroy()
    {
        if (VideoManager.IsInitialized())
        {
            VideoManager.Instance.UnregisterVideoContainer(this);
        }
    }

    /// <summary>
    /// Returns the field as stored, so it can be null after a setter received null.
    /// </summary>
    public string GetBundleNameOrEmpty()
    {
        return assetBundleName;
    }

    /// <summary>
    /// Awake runs once when the component is created or loaded, before Start, so the manager must
    /// already be initialized by then; if it is not, the container skips registration and this
    /// class never tries again.
    /// </summary>
    private void Awake()
    {
        if (VideoManager.IsInitialized())
        {
            VideoManager.Instance.RegisterVideoContainer(this);
        }
    }

    public string GetBundleNameRaw()
    {
        return assetBundleName;
    }

    public string GetBundleNameFull()
    {
        return assetBundleName;
    }

    private void Start()
    {
    }

    public string GetBundleNameLocal()
    {
        return assetBundleName;
    }

    public string GetBundleNameStored()
    {
        return assetBundleName;
    }

    public int GetBundleIndexSnapshot()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexResolved()
    {
        return assetBundleFolderIndex;
    }

    public int GetBundleIndexLoaded()
    {
        return assetBundleFolderIndex;
    }

    /// <summary>
    /// Same effect as the other setters: both fields are replaced together, so a name is never left
    /// paired with an older index.
    /// </summary>
    public void AssignSceneBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public int GetBundleIndexMapped()
    {
        return assetBundleFolderIndex;
    }

    public void CacheAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string GetBundleNameCopy()
    {
        return assetBundleName;
    }

    public string GetBundleNameValue()
    {
        return assetBundleName;
    }

    public string GetBundleNameCurrent()
    {
        return assetBundleName;
    }

    public void AttachAssetBundleInfo(string bundleName, int folderIndex)
    {
        assetBundleName = bundleName;
        assetBundleFolderIndex = folderIndex;
    }

    public string GetBundleNameSource()
    {
        return assetBundleName;
    }

    public int GetBundleIndexAssigned()
    {
        return assetBundleFolderIndex;
    }

    /// <summary>
    /// Returns the folder index; like every getter here it has no side effects and may be called at
    /// any time, even before a setter.
    /// </summary>
    public int GetBundleIndexFinal()
    {
        return assetBundleFolderIndex;
    }
}
