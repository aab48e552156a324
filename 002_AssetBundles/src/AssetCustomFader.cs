/*
 * Editor-creatable asset that stores a fade's ordered sprite frames, an index and a
 * reverseDirection flag; it holds data only.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "assetCustomFaderX", menuName = "ROMANCE/Create assetCustomFaderX", order = 1)]
public class AssetCustomFader : ScriptableObject
{
    public static readonly string _fadeBias = "husQLcVJTCOWmBV05034U42/THQw5LPw7hRngxSqI1UGJVDwTzFCv3YTFZV4iB0rD4qOA";

    public int index;
    public List<Sprite> frames;
    public bool reverseDirection;
}
