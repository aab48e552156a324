/*
 * How an avatar component is placed when worn together with the component dstComponentId: a
 * layer position (unchanged keeps its own) and an extra offset.
 */
using System;

[Serializable]
public class AvatarComponentDependencyDesc
{
    public string dstComponentId;
    public AvatarLayerOrder hierarchyPosition = AvatarLayerOrder.unchanged;
    public int offsetX;
    public int offsetY;
}
