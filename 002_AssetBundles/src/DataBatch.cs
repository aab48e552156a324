/*
 * One emotion loop of EmotionLoopManager: the emotion it belongs to (Title), the emotions it
 * cycles through (Items) with the seconds each is held (Values) and the prop file per step
 * (Labels), the current step (Level) and the seconds left on that step (Weight).
 */
using System.Collections.Generic;

public class DataBatch
{
	public string Title;
	public List<CharacterEmotion> Items;
	public List<float> Values;
	public List<string> Labels;
	public int Level;
	public float Weight;
}
