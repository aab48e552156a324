/*
 * Mutable holder pairing a text label with a scene object.
 */
using UnityEngine;

public class BundleViewHolder
{
    public string Label;
    public GameObject Target;
}
