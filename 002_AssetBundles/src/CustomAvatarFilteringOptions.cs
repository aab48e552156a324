/*
 * Serializable avatar filter settings: a filter id, story and lobby scope, six target-slot flags
 * and a list of further filter ids.
 */
using System;
using System.Collections.Generic;

[Serializable]
public struct CustomAvatarFilteringOptions
{
    public int avatarFilter;

    public bool applyInsideStory;
    public bool applyInsideLobby;

    public bool appliesForTargetClothes;
    public bool appliesForTargetFace;
    public bool appliesForTargetBody;
    public bool appliesForTargetTrinket;
    public bool appliesForTargetHair;
    public bool appliesForTargetOverlay;

    /// <summary>
    /// Null in a default-constructed instance until it is assigned.
    /// </summary>
    public List<int> targetedAvatarFilters;
}
