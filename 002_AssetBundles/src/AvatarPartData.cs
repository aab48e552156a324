/*
 * Plain data holder for one avatar part, with fixed-size weights and three integer lists.
 */
using System;
using System.Collections.Generic;

public class AvatarPartData
{
	public uint Id;

	public int Index;

	public int Priority;

	public uint Version;

	/// <summary>
	/// Always allocated with 32 entries.
	/// </summary>
	public float[] Weights = new float[32];

	public bool IsActive;

	public List<int> Ids = new List<int>();

	public List<int> Offsets = new List<int>();

	public List<int> Tags = new List<int>();
}
