using UnityEngine;

/// <summary>
/// Holds an object that fades out and destroys it when the fade completes (the fade's OnComplete
/// callback).
/// </summary>
public class FadeOutState
{
    public GameObject fadingObject;

    public void DestroyFadingObject()
    {
        Object.Destroy(fadingObject);
    }
}
