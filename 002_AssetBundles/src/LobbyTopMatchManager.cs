/*
 * Saves and restores which decoration object is shown in each of three slot lists (left, center,
 * right) and which avatar object is shown. Each GameObject's name is used as a PlayerPrefs key
 * holding 0 or 1. The two Update methods write those flags and save them, and
 * InitializeFromPlayerPrefs later reads them and activates at most one object per list. If no flag
 * is set, each list falls back to its first non-null object. Because keys are object names,
 * objects that share a name share one flag.
 */
using System.Collections.Generic;
using UnityEngine;


public class LobbyTopMatchManager : MonoBehaviour
{
    public List<GameObject> left = new List<GameObject>();
    public List<GameObject> center = new List<GameObject>();
    public List<GameObject> right = new List<GameObject>();
    public List<GameObject> avatar = new List<GameObject>();
    private void Awake() { }
    public HolidayMode themeType;
    public int applicableAvatarAnthology = -1;
    private void Start() { }
    /// <summary>
    /// Each topMatches entry is tied to an object when its Tail equals the object's name, and its
    /// SecondNumber is the score being compared. excludedNames is checked through ContainsMatch, so
    /// it uses substring matching.
    /// </summary>
    public void UpdatePlayerPrefsWithTopMatchData(List<TextJoiner> topMatches, List<string> excludedNames)
    {
        // Clearing every slot flag first means a slot that has no qualifying match this time keeps
        // no 1 from an earlier call.
        for (int i = 0; i < left.Count; i++)
        {
            if (left[i] != null)
            {
                PlayerPrefs.SetInt(left[i].name, 0);
            }
        }
        for (int i = 0; i < center.Count; i++)
        {
            if (center[i] != null)
            {
                PlayerPrefs.SetInt(center[i].name, 0);
            }
        }
        for (int i = 0; i < right.Count; i++)
        {
            if (right[i] != null)
            {
                PlayerPrefs.SetInt(right[i].name, 0);
            }
        }
        // Index 0 is left, 1 is center and 2 is right, and -1 means nothing has been found yet. A
        // score must be strictly greater than the current best, so a match scoring -1 or less is
        // never picked, and on equal scores the earlier entry in topMatches wins. For example,
        // left scores of 5, 5 and 7 end with the index of the 7.
        int[] bestScores = { -1, -1, -1, }, bestIndices = { -1, -1, -1, };
        for (int i = 0; i < topMatches.Count; i++)
        {
            for (int j = 0; j < left.Count; j++)
            {
                // An object is skipped when any excluded string contains its name, not only when a
                // string equals it.
                if (left[j] != null && topMatches[i].Tail.Equals(left[j].name) && !ContainsMatch(excludedNames, left[j].name) && topMatches[i].SecondNumber > bestScores[0])
                {
                    bestScores[0] = topMatches[i].SecondNumber;
                    bestIndices[0] = j;
                }
            }
            for (int j = 0; j < center.Count; j++)
            {
                if (center[j] != null && topMatches[i].Tail.Equals(center[j].name) && !ContainsMatch(excludedNames, center[j].name) && topMatches[i].SecondNumber > bestScores[1])
                {
                    bestScores[1] = topMatches[i].SecondNumber;
                    bestIndices[1] = j;
                }
            }
            for (int j = 0; j < right.Count; j++)
            {
                if (right[j] != null && topMatches[i].Tail.Equals(right[j].name) && !ContainsMatch(excludedNames, right[j].name) && topMatches[i].SecondNumber > bestScores[2])
                {
                    bestScores[2] = topMatches[i].SecondNumber;
                    bestIndices[2] = j;
                }
            }
        }
        // Only the winning object in each slot is set to 1, and a slot still at -1 keeps all of
        // its flags at 0.
        for (int i = 0; i < bestIndices.Length; i++)
        {
            if (bestIndices[i] >= 0)
            {
                if (i == 0 && bestIndices[i] < left.Count && left[bestIndices[i]] != null)
                {
                    PlayerPrefs.SetInt(left[bestIndices[i]].name, 1);
                }
                if (i == 1 && bestIndices[i] < center.Count && center[bestIndices[i]] != null)
                {
                    PlayerPrefs.SetInt(center[bestIndices[i]].name, 1);
                }
                if (i == 2 && bestIndices[i] < right.Count && right[bestIndices[i]] != null)
                {
                    PlayerPrefs.SetInt(right[bestIndices[i]].name, 1);
                }
            }
        }
        // Writes the changed flags to storage right away instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }
    /// <summary>
    /// Each of the four lists goes through the same steps: hide everything, then show the first
    /// object whose flag is 1, or else the first non-null object. If several objects are flagged,
    /// only the earliest in the list is shown.
    /// </summary>
    public void InitializeFromPlayerPrefs()
    {
        bool front = false;
        for (int i = 0; i < left.Count; i++)
        {
            if (left[i] != null)
            {
                left[i].SetActive(false);
            }
        }
        // The flag is reset before each list so a hit in an earlier list cannot suppress the
        // fallback for this one.
        front = false;
        for (int i = 0; i < left.Count; i++)
        {
            if (left[i] != null && PlayerPrefs.HasKey(left[i].name) && PlayerPrefs.GetInt(left[i].name) == 1)
            {
                front = true;
                left[i].SetActive(true);
                break;
            }
        }
        if (!front)
        {
            for (int i = 0; i < left.Count; i++)
            {
                if (left[i] != null)
                {
                    left[i].SetActive(true);
                    break;
                }
            }
        }
        for (int i = 0; i < center.Count; i++)
        {
            if (center[i] != null)
            {
                center[i].SetActive(false);
            }
        }
        front = false;
        for (int i = 0; i < center.Count; i++)
        {
            if (center[i] != null && PlayerPrefs.HasKey(center[i].name) && PlayerPrefs.GetInt(center[i].name) == 1)
            {
                front = true;
                center[i].SetActive(true);
                break;
            }
        }
        if (!front)
        {
            for (int i = 0; i < center.Count; i++)
            {
                if (center[i] != null)
                {
                    center[i].SetActive(true);
                    break;
                }
            }
        }
        for (int i = 0; i < right.Count; i++)
        {
            if (right[i] != null)
            {
                right[i].SetActive(false);
            }
        }
        front = false;
        for (int i = 0; i < right.Count; i++)
        {
            if (right[i] != null && PlayerPrefs.HasKey(right[i].name) && PlayerPrefs.GetInt(right[i].name) == 1)
            {
                front = true;
                right[i].SetActive(true);
                break;
            }
        }
        if (!front)
        {
            for (int i = 0; i < right.Count; i++)
            {
                if (right[i] != null)
                {
                    right[i].SetActive(true);
                    break;
                }
            }
        }
        for (int i = 0; i < avatar.Count; i++)
        {
            if (avatar[i] != null)
            {
                avatar[i].SetActive(false);
            }
        }
        front = false;
        for (int i = 0; i < avatar.Count; i++)
        {
            if (avatar[i] != null && PlayerPrefs.HasKey(avatar[i].name) && PlayerPrefs.GetInt(avatar[i].name) == 1)
            {
                front = true;
                avatar[i].SetActive(true);
                break;
            }
        }
        if (!front)
        {
            for (int i = 0; i < avatar.Count; i++)
            {
                if (avatar[i] != null)
                {
                    avatar[i].SetActive(true);
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Returns true as soon as any avatar's stored flag equals 1. That only happens after
    /// UpdatePlayerPrefsWithAvatarData has matched at least one name.
    /// </summary>
    public bool IsAvatarPrefsDataInitialized()
    {
        for (int i = 0; i < avatar.Count; i++) { if (avatar[i] != null && PlayerPrefs.HasKey(avatar[i].name) && PlayerPrefs.GetInt(avatar[i].name) == 1) { return true; } }
        return false;
    }
    /// <summary>
    /// This is a substring test, so an entry "HatGold" counts as a match for the value "Hat". A
    /// null list or a null entry throws.
    /// </summary>
    private bool ContainsMatch(List<string> list, string value)
    {
        for (int i = 0; i < list.Count; i++) { if (list[i].Contains(value)) { return true; } }
        return false;
    }
    /// <summary>
    /// Sets each avatar's flag to 1 when its name equals some entry of avatarNames with everything
    /// from the first "+" removed. For example, "Knight+2" is reduced to "Knight". Several avatars
    /// can end up flagged, but InitializeFromPlayerPrefs displays only the first of them.
    /// </summary>
    public void UpdatePlayerPrefsWithAvatarData(List<string> avatarNames)
    {
        for (int i = 0; i < avatar.Count; i++)
        {
            if (avatar[i] != null)
            {
                // The reset comes before the search, so an avatar whose name is no longer listed
                // goes back to 0.
                PlayerPrefs.SetInt(avatar[i].name, 0);
                for (int j = 0; j < avatarNames.Count; j++)
                {
                    string itemName = avatarNames[j];
                    if (itemName.Contains("+"))
                    {
                        itemName = itemName.Substring(0, itemName.IndexOf("+"));
                    }
                    if (avatar[i].name.Equals(itemName))
                    {
                        PlayerPrefs.SetInt(avatar[i].name, 1);
                        break;
                    }
                }
            }
        }
        PlayerPrefs.Save();
    }
}
