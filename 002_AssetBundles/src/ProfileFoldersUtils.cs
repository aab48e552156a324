/*
 * Local folders kept per profile under the persistent data path.
 */
using System.IO;
using UnityEngine;

public static class ProfileFoldersUtils
{
    public static string GetProfileFolderUser(string uid)
    {
        return Path.Combine(Application.persistentDataPath, "profiles", uid);
    }
}
