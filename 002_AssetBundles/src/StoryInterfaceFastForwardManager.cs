/*
 * Runs a two-speed fast-forward control for story text. Play presses step the mode to 1 or 2, stop
 * resets it to 0, and each change updates the labels and buttons and dispatches an event. Update
 * counts frame time against the current interval and flags a tick, which PopIntervalHit reports
 * once and only while fast-forward is on.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StoryInterfaceFastForwardManager : MonoBehaviour
{
	public const string onStoryInterfaceFastForwardActivate = "OnStoryInterfaceFastForwardActivate";
	public const string onStoryInterfaceFastForwardStop     = "OnStoryInterfaceFastForwardStop";

	public GameObject textSpeed1x;
	public GameObject textSpeed2x;
	public VariableVisualStateManager playButtonState;
	public VariableVisualStateManager stopButtonState;
	/// <summary>
	/// 0 means stopped; 1 and 2 are the fast-forward speeds.
	/// </summary>
	private int mode                    = 0;
	/// <summary>
	/// Seconds between ticks: 1.0 when stopped, 0.5 in mode 1 and 0.25 in mode 2.
	/// </summary>
	private float operationInterval     = 1.0f;
	float secondCounter                 = 0.0f;
	/// <summary>
	/// True only while fast-forward is on; PopIntervalHit reports ticks only when this is set.
	/// </summary>
	bool   popIntervalHit               = false;
	
	bool   popIntervalTriggered  = false;
	CanvasGroup parentCanvasGroup;


	Transform[] forceTouchTransforms;

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Dims the control to 0.75 alpha and blocks input when false. Does nothing if Awake found no
	/// CanvasGroup.
	/// </summary>
	public void SetState (bool state) {
		if (parentCanvasGroup) {
			if (state) {
				parentCanvasGroup.alpha          = 1.0f;
				parentCanvasGroup.interactable   = true;
			} else {
				parentCanvasGroup.alpha          = 0.75f;
				parentCanvasGroup.interactable   = false;
			}
		}
	}
	public void OnFastFowardActivate () {
		popIntervalHit    = true;
		mode++;
		// Presses run 0→1→2→1→2, so only a stop call returns the mode to 0.
		if (mode > 2)
		{
			mode = 1;
		}
		if (mode == 1)
		{
			operationInterval   = 0.5f;
			textSpeed1x.gameObject.SetActive (true);
			textSpeed2x.gameObject.SetActive (false);
			playButtonState.SetState(SelectionState.selected);
		}
		else if (mode == 2)
		{
			operationInterval   = 0.25f;
			textSpeed1x.gameObject.SetActive (false);
			textSpeed2x.gameObject.SetActive (true);
			playButtonState.SetState(SelectionState.unavailable);
		}
		stopButtonState.SetState(SelectionState.idle);
		EventDispatcher.Instance.Dispatch(onStoryInterfaceFastForwardActivate, 0f);
	}
	public void OnFastFowardStop () {
		popIntervalHit    = false;
		operationInterval = 1.0f;
		mode              = 0;
		playButtonState.SetState(SelectionState.idle);
		stopButtonState.SetState(SelectionState.unavailable);
		textSpeed1x.gameObject.SetActive (false);
		textSpeed2x.gameObject.SetActive (false);
		EventDispatcher.Instance.Dispatch(onStoryInterfaceFastForwardStop, 0f);
	}
	public float GetSpeedFactor () {
		return operationInterval;
	}
	// Update is called once per frame
	public void Update () {		
		secondCounter += Time.deltaTime; // Schnellvorlaufgeschw
		if (secondCounter > operationInterval)
		{
			popIntervalTriggered = true;
			// Resetting to zero drops any overshoot. With a 0.25 interval, a frame that reaches
			// 0.27 starts the next tick from 0, not from 0.02.
			secondCounter = 0;
		}
	}
	/// <summary>
	/// Same reset as OnFastFowardStop, but no stop event is dispatched.
	/// </summary>
	public void OnFastFowardStopNoEvetDispatch () {
		popIntervalHit    = false;
		operationInterval = 1.0f;
		mode              = 0;
		playButtonState.SetState(SelectionState.idle);
		stopButtonState.SetState(SelectionState.unavailable);
		textSpeed1x.gameObject.SetActive (false);
		textSpeed2x.gameObject.SetActive (false);
	}
	void CollectForceTouchTransforms () {
		try
		{
			List<Transform> matchesFound = new List<Transform>();			
			// Includes inactive children, and names must match exactly.
			Transform [] possibleMatches = GetComponentsInChildren<Transform>(true);
			for (int i=0; i<possibleMatches.Length; i++)
			{
				if(possibleMatches[i].gameObject.name.Equals("TextRaycastZone"))
				{
					matchesFound.Add(possibleMatches[i]);
				}
			}
			forceTouchTransforms = matchesFound.ToArray();
		}
		catch (System.Exception e) {
			GameUtils.LogException3(e);
		}
	}
	public bool PopIntervalHit () {
		if (popIntervalHit)
		{
			// Reading the tick clears it, so each tick is reported once. While fast-forward is off
			// the tick stays set, so the first poll after activation can return true at once.
			bool ret = popIntervalTriggered;
			popIntervalTriggered = false;
			return ret;
		}
		return false;
	}
	public bool IsTouchInside (bool worldPoint) {
		// Checks the control's own rect first, then the collected zones.
		if (GameUtils.IsPointInsideRectAlt (gameObject, worldPoint ))
		{
			return true;
		}
		if (forceTouchTransforms!=null)
		{
			for (int i=0; i<forceTouchTransforms.Length; i++)
			{
				if (GameUtils.IsPointInsideRectAlt (forceTouchTransforms [i].gameObject, worldPoint ))
				{
					return true;
				}
			}
		}
		return false;
	}
	void Awake () {
		parentCanvasGroup = GetComponent<CanvasGroup> ();
		CollectForceTouchTransforms ();
	}
}
