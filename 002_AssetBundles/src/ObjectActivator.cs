/*
 * Counts seconds from each enable and, once triggerTime is reached, sets targetObject active or
 * inactive a single time.
 */
using UnityEngine;

public class ObjectActivator : MonoBehaviour
{
    public GameObject targetObject;

    public bool disableObject;

    public float triggerTime;

    private float elapsedTime;

    private void Update()
    {
        if (!(elapsedTime < 0f) && null != targetObject)
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime >= triggerTime)
            {
                // A negative value stops the counting until OnEnable resets it, so the switch
                // happens only once per enable.
                elapsedTime = -1f;
                if (disableObject)
                {
                    targetObject.SetActive(false);
                }
                else
                {
                    targetObject.SetActive(true);
                }
            }
        }
    }

    private void OnEnable()
    {
        elapsedTime = 0f;
    }
}
