/*
 * Each enabled instance adds to its tag's shared static count, and GreenLight reports a tag free
 * once no instance with it is enabled.
 */
using UnityEngine;

public class SemaphoreManager : MonoBehaviour
{
      public UiResetScope semaphoreTag;

      private static int[] activeCounts = new int[5];

      private void OnDisable()
      {
            activeCounts[(int)semaphoreTag]--;
      }
      private void OnEnable()
      {
            activeCounts[(int)semaphoreTag]++;
      }
      public static bool GreenLight(UiResetScope tag)
      {
            // The none tag always passes, whatever its count.
            return activeCounts[(int)tag] == 0 || tag == UiResetScope.none;
      }
}
