/// <summary>
/// How a story character enters or leaves the screen (player and non-player characters alike).
/// </summary>
public enum StoryTransitionType
{
	animationDefaultCached,
	animationStoryAppearFromLeft,
	animationStoryAppearFromRight,
	animationStoryDisappearToLeft,
	animationStoryDisappearToRight,
	animationChoiceMetaAppearFromLeft,
	animationChoiceMetaAppearFromRight,
	fadeIn,
	closestSide
}
