/*
 * Holds two size settings, both starting at -1, on a scene component.
 */
using UnityEngine;

public class HDTriggerPostProcess : MonoBehaviour
{
    public float rectTransformHeight = -1;
    public float rectTransformWidth = -1;

    void Start()
    {
    }
}
