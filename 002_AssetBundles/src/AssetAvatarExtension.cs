/*
 * Base component for avatar add-ons whose hooks are all empty virtual methods, so a subclass
 * overrides only the ones it needs.
 */
using UnityEngine;

public class AssetAvatarExtension : MonoBehaviour
{

    public string extensionId = "";
    private void Start()
    {

    }

    public virtual void PrepareExtension()
    {

    }

    public virtual void ReleaseExtension()
    {

    }

    public virtual void InvokeExtension()
    {

    }

    /// <summary>
    /// Public, so Unity serializes them; the base ApplyOffsets ignores them.
    /// </summary>
    public int offsetX, offsetY;

    public virtual void RefreshExtension()
    {

    }

    public virtual void OnExtensionEnabled()
    {

    }

    public virtual void OnExtensionDisabled()
    {

    }

    public virtual void ApplyOffsets()
    {

    }

}
