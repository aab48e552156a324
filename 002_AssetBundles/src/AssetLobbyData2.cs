/*
 * Keeps a list of cover pattern sprites and finds one by exact, case-sensitive name; callers can
 * check HasAnyPattern before looking up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetLobbyData2", menuName = "ROMANCE/Create assetLobbyData2", order = 1)]
public class AssetLobbyData2 : ScriptableObject
{
        public List<Sprite> coverPatterns;

  public Sprite FindPatternByName(string patternName) {
    try {
      // A null or empty name, or an unassigned list, returns null before any scanning.
      if (patternName == null || patternName.Length == 0 || (object) this.coverPatterns == null)
        return (Sprite) null;
      for (int index = 0; index < this.coverPatterns.Count; ++index) {
        // Null entries are skipped, and when names repeat, the earliest match in list order wins.
        if ((UnityEngine.Object) null != (UnityEngine.Object) this.coverPatterns[index] && ((UnityEngine.Object) this.coverPatterns[index]).name.Equals(patternName))
          return this.coverPatterns[index];
      }
      return (Sprite) null;
    }
    catch (Exception ex) {
      GameUtils.LogExceptionWithPrefix(ex);
      return (Sprite) null;
    }
  }

  public bool HasAnyPattern() {
    // A list that holds only null entries still counts as having patterns.
    return (object) this.coverPatterns != null && this.coverPatterns.Count > 0;
  }
}
