using UnityEngine;

public static partial class HostBlocklist
{
  /// <summary>
  /// The action EnforceBlock takes for a host that is not on the list (or an altered list): the
  /// application is closed.
  /// </summary>
  private static void CMEFIAKIGOP()
  {
    Debug.LogWarning("HostBlocklist: host not allowed, quitting.");
    Application.Quit();
  }
}
