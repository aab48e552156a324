/*
 * Clicking the attached Image turns its sprite name into a stat number, builds a text key from
 * that number and the static anthology index, and shows the looked-up text in italics inside a
 * popup; any exception is logged instead of thrown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryInterfaceStatManager : MonoBehaviour {
  public void OnThumbnailClick() {
    Image component = base.gameObject.GetComponent<Image>();
    if (null != component) {
      ShowStatHint(component.sprite.name);
    }
  }

  /// <summary>
  /// Stays -1 until assigned, so a click before then builds a key containing "-1".
  /// </summary>
  public static int currentAnthologyIndex = -1;

  private void ShowStatHint(string spriteName) {
    try {
      int index =
      int.Parse(GameUtils.FilterDigits(spriteName));

      // If the filtered name parses to 3 and the index is 2, the key is "anthology2stat3long", and
      // that text replaces "YYY" in the template.
      string text = LocalizationManager2.Instance.GetLocalizedText("gpoptionsclickstat").Replace("YYY", "<i>" +
      AssetLookup.LookupLocalizedText("anthology" + currentAnthologyIndex.ToString() + "stat" + index.ToString() + "long", "common", LanguageManager.Instance.GetSelectedLanguage()) + "</i>");
      CommonUserInterface.Instance.ShowGenericPopup(LocalizationManager2.Instance.GetLocalizedText("energyhinttitle"), text, LocalizationManager2.Instance.GetLocalizedText("ok"), UiScreenId.popupEnergyHint,
          0f, 28);
    } catch (Exception exceptionName) {
      GameUtils.LogException3(exceptionName);
    }
  }
}
