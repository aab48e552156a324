/*
 * Plain holder of public fields that start at their declared defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class Options2
{
	public bool IsEnabled;

	public string Title = "";

	public int Capacity = 4;

	public bool IsVisible = true;

	/// <summary>
	/// Starts empty rather than null.
	/// </summary>
	public System.Collections.Generic.List<int> Values = new System.Collections.Generic.List<int>();

	public bool IsReady;

	public int RetryCount;

	public int Limit;
}
