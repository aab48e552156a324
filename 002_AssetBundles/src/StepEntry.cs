/*
 * Pairs a backend request kind with its JSON payload and index.
 */
using SimpleJSON;
using UnityEngine;



public class StepEntry
{
    public int Index = 0;


	public JSONObject Data = null;


	public BackendRequestKind Action;
}
