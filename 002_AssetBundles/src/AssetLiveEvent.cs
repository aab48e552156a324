/*
 * Unity asset, created from the ROMANCE editor menu, that holds one live event's settings as plain
 * serialized fields with no logic.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "assetLiveEventX", menuName = "ROMANCE/Create assetLiveEventX", order = 1)]
public class AssetLiveEvent : ScriptableObject
{
  public LiveEventRewardKind eventType;
  public int contentIndex;
  public string extraData;
  public string liveEventId;
  public int minRevision;
  public string startDateUTC;
  public string endDateUTC;
  public int priority;
  public int featureCount;
  public int previewSeconds;
  public bool eventIsHidden;
  public bool timerIsHidden;
  public bool lowEndVersionAvailable;
  public int useMessageV2Text;
  public string secret = "";
  public string supportedLanguages = "";
  /// <summary>
  /// Kept as text rather than an int, with "-1" as its default.
  /// </summary>
  public string freePassIndex = "-1";
  public string openUrlOnClick = "";
}
