/*
 * Runs the reader's auto-advance timer behind a play button and a stop button. Each activation
 * cycles the speed 1→2→3→1. A caller that calls TickAdvanceProgress every frame with the current
 * content lets time build up against a wait for that content. PopIntervalHit then reports each
 * elapsed wait exactly once. The wait is the number of visible characters (markup between '<' and
 * '>' skipped) divided by the speed's characters per second, clamped to that speed's range, or a
 * fixed default when nothing is visible. If ticking pauses for more than two frames, progress
 * resets, and the radial fill always shows accumulatedTime/popTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls the auto-reader UI, showing the active speed and current auto-press status.
/// </summary>
public class StoryInterfaceAutoReaderManager : MonoBehaviour {

	// Constants

	public const string onStoryInterfaceAutoReaderActivate = "OnStoryInterfaceAutoReaderActivate";
	/// <summary>
	/// Dispatched only by OnAutoReaderStop; OnAutoReaderStopNoEventDispatch does the same steps
	/// without raising it.
	/// </summary>
	public const string onStoryInterfaceAutoReaderStop = "OnStoryInterfaceAutoReaderStop";

	/// <summary>
	/// The wait is visible length divided by this rate, e.g. 100 visible characters at speed 2 give
	/// 100/20 = 5 seconds, inside the 2.5 to 12 range.
	/// </summary>
	private const float speed1CharactersPerSecond = 12.0f;
	private const float speed2CharactersPerSecond = 20.0f;
	private const float speed3CharactersPerSecond = 28.0f;

	/// <summary>
	/// Lower clamp, e.g. 30 characters at speed 1 give 2.5 seconds, raised to 4.
	/// </summary>
	private const float speed1MinTime = 4.0f;
	private const float speed2MinTime = 2.5f;
	private const float speed3MinTime = 2.0f;

	/// <summary>
	/// Upper clamp, e.g. 400 characters at speed 3 give about 14.3 seconds, cut to 8.
	/// </summary>
	private const float speed1MaxTime = 20.0f;
	private const float speed2MaxTime = 12.0f;
	private const float speed3MaxTime = 8.0f;

	/// <summary>
	/// Used only when the visible length is 0: null, empty or made only of tags.
	/// </summary>
	private const float speed1DefaultTime = 8.0f;
	private const float speed2DefaultTime = 5.0f;
	private const float speed3DefaultTime = 3.5f;

	// Inspector variables (Inspector variables can be null if not set to a default value.)
	public GameObject textSpeed1x;
	public GameObject textSpeed2x;
	public GameObject textSpeed3x;
	public VariableVisualStateManager playButtonState;
	public VariableVisualStateManager stopButtonState;
	public Image circleFillImage;
	public StoryInterfaceAutoReaderGlow glowOverlay;
	public Sprite playButtonSpeed1Sprite;
	public Sprite playButtonSpeed2Sprite;
	public Sprite playButtonSpeed3Sprite;
	
	// Private variables (Private variable can also be assigned in the Inspector.)
	private int autoReadSpeed;
    // time to next event, fills radial progress indicator
	private float popTime = speed1DefaultTime;

    /// <summary>
    /// Seconds since the current content started or since the last pop.
    /// </summary>
    private float accumulatedTime;
	/// <summary>
	/// Latched until PopIntervalHit reads and clears it.
	/// </summary>
	private bool popTriggered;

	private bool autoReaderActive;
	private bool rectRootParentSet;
    /// <summary>
    /// Holds the last activityInstanceID, not text; empty forces the wait to be recomputed on the
    /// next tick.
    /// </summary>
    private string textContent = "";
    /// <summary>
    /// Starting at -10 makes the first active tick count as a frame skip, so it resets state before
    /// any time is counted.
    /// </summary>
    private int lastUpdateFrame = -10;

	private CanvasGroup group;
	private Image playButtonImage;
	/// <summary>
	/// Children named "TextRaycastZone", gathered once in Awake and also checked by IsTouchInside.
	/// </summary>
	private Transform[] raycastTargetZones;

	// Functions

	/// <summary>
	/// Call this to activate the auto-reader or switch it to the next speed (1 to 3).
	/// </summary>
	public void OnAutoReaderActivate() {
		try {
			autoReaderActive = true;
			// Stop sets the speed to 0, so the first activation picks speed 1 and later ones cycle
			// 2, 3, 1.
			autoReadSpeed++;
			if (autoReadSpeed > 3) {
				autoReadSpeed = 1;
			}
			textSpeed1x.gameObject.SetActive(autoReadSpeed == 1);
			textSpeed2x.gameObject.SetActive(autoReadSpeed == 2);
			if ((null != textSpeed3x)) {
				textSpeed3x.gameObject.SetActive(autoReadSpeed == 3);
			}
			playButtonState.SetState(SelectionState.selected);
			UpdatePlayButtonSprite();
			stopButtonState.SetState(SelectionState.idle);

			// Clearing textContent makes the next tick recompute popTime with the new speed.
			ResetAccumulatedTime();

			if (null != glowOverlay) {
				// Reparents the overlay only on the first activation, before it is shown.
				ConfigureGlowOverlayAsParentMask();
				glowOverlay.Show();
			}

			EventDispatcher.Instance.Dispatch(onStoryInterfaceAutoReaderActivate, 0f);
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Call this to stop the auto-reader.
	/// </summary>
	public void OnAutoReaderStop() {
		try {
			autoReaderActive = false;
			// Back to 0 so the next activation starts at speed 1.
			autoReadSpeed = 0;
			playButtonState.SetState(SelectionState.idle);
			stopButtonState.SetState(SelectionState.unavailable);
			textSpeed1x.gameObject.SetActive(false);
			textSpeed2x.gameObject.SetActive(false);
			if ((null != textSpeed3x)) {
				textSpeed3x.gameObject.SetActive(false);
			}

			// Runs after autoReaderActive is cleared, so the radial fill drops to 0.
			ResetAccumulatedTime();

			if (null != glowOverlay) {
				glowOverlay.Hide();
			}

			EventDispatcher.Instance.Dispatch(onStoryInterfaceAutoReaderStop, 0f);
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Identical to OnAutoReaderStop() except OnStoryInterfaceAutoReaderStop message is not raised.
	/// </summary>
	public void OnAutoReaderStopNoEventDispatch() {
		try {
			autoReaderActive = false;
			autoReadSpeed = 0;
			playButtonState.SetState(SelectionState.idle);
			stopButtonState.SetState(SelectionState.unavailable);
			textSpeed1x.gameObject.SetActive(false);
			textSpeed2x.gameObject.SetActive(false);
			if ((null != textSpeed3x)) {
				textSpeed3x.gameObject.SetActive(false);
			}

			ResetAccumulatedTime();

			if (null != glowOverlay) {
				glowOverlay.Hide();
			}
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Call to detect if the auto-read interval has elapsed (there was a pop).
	/// </summary>
	/// <returns>True once per pop while the auto-reader is active.</returns>
	public bool PopIntervalHit() {
		if (autoReaderActive) {
			// Read-and-clear, so one pop makes only a single call return true.
			bool popTriggeredThisFrame = popTriggered;
			popTriggered = false;
			return popTriggeredThisFrame;
		}

		return false;
	}

	/// <summary>
	/// Advances the accumulated time and raises a pop when it reaches the wait time for the current content.
	/// </summary>
	/// <param name="detectedValidInstance">If true, the detected "activityInstanceID" is valid.</param>
	/// <param name="activityInstanceID">"activityInstanceID", stable throughout the project.</param>
	/// <param name="detectedInstanceContent">The content of interest we need to track.</param>
	public void TickAdvanceProgress(bool detectedValidInstance, string activityInstanceID, string detectedInstanceContent) {
		if (!autoReaderActive) {
			// Keeps recording the frame while inactive, so steady ticking is not taken for a skip
			// after activation.
			lastUpdateFrame = UnityEngine.Time.frameCount;
			return;
		}

		// A gap of more than two frames counts as a skip, e.g. last tick on frame 100 and now
		// frame 103 gives 3 > 2; a gap of 2 is allowed.
		bool frameSkipDetected = (UnityEngine.Time.frameCount - lastUpdateFrame) > 2;
		lastUpdateFrame = UnityEngine.Time.frameCount;

		// Reset the progress on invalid content or after skipped frames.
		if (!detectedValidInstance || frameSkipDetected) {
			accumulatedTime = 0;
			popTriggered = false;
			textContent = "";
			UpdateRadialProgressBar();
			return;
		}

		// Compute new popTime only when "activityInstanceID" changes. Do nothing if it hasn't.
		if (!textContent.Equals(activityInstanceID)) {
			textContent = activityInstanceID;
			accumulatedTime = 0;
			popTriggered = false;
			// The content string is read only when the ID changes, so new text under the same ID
			// keeps the old wait.
			popTime = GetPopTimeForAdvanceProgress(detectedInstanceContent);
		}

		accumulatedTime += UnityEngine.Time.deltaTime;

		// Strict comparison; resetting to 0 makes pops repeat every popTime for the same content
		// until its ID changes.
		if (accumulatedTime > popTime) {
			popTriggered = true;
			accumulatedTime = 0;
		}

		UpdateRadialProgressBar();
	}

	/// <summary>
	/// Gets the pop time for the advance progress API call.
	/// </summary>
	/// <returns>The pop time for the advance progress API call.</returns>
	/// <param name="detectedInstanceContent">Detected instance content.</param>
	private float GetPopTimeForAdvanceProgress(string detectedInstanceContent) {
		int instanceContentLength = ComputeMinimumContentLength(detectedInstanceContent);
		
		// Any speed other than 2 or 3, including 0, falls through to the slowest rates.
		if (autoReadSpeed == 3) {
			// Fastest speed
			if (instanceContentLength > 0) {
				return Mathf.Clamp((float)instanceContentLength / speed3CharactersPerSecond, speed3MinTime, speed3MaxTime);
			} else {
				return speed3DefaultTime;
			}
		} else if (autoReadSpeed == 2) {
			// Regular speed
			if (instanceContentLength > 0) {
				return Mathf.Clamp((float)instanceContentLength / speed2CharactersPerSecond, speed2MinTime, speed2MaxTime);
			} else {
				return speed2DefaultTime;
			}
		} else {
			// Slowest speed
			if (instanceContentLength > 0) {
				return Mathf.Clamp((float)instanceContentLength / speed1CharactersPerSecond, speed1MinTime, speed1MaxTime);
			} else {
				return speed1DefaultTime;
			}
		}
	}

	/// <summary>
	/// Call this to specify if the overlay effects visibility is affected by the "user input required" notification.
	/// </summary>
	/// <param name="waitingForUser">If set to <c>true</c> then [waiting for user].</param>
	public void SetUserInputRequired(bool waitingForUser) {
		if (null != glowOverlay) {
			glowOverlay.SetWaitingForUserInput(waitingForUser);
		}
	}
    
    /// <summary>
    /// Counts characters outside tags: a '&lt;' with a later '&gt;' is skipped through the '&gt;',
    /// and a '&lt;' with none counts as one character, e.g. "&lt;b&gt;Hi&lt;/b&gt;!" counts 3.
    /// </summary>
    private int ComputeMinimumContentLength(string currentText) {
        if (currentText == null || currentText.Length == 0) {
            return 0;
        }
        int length = 0;

        for (int i = 0; i < currentText.Length; i++) {
			if (currentText[i] == '<') {
				int closeTag = currentText.IndexOf('>', i);
				if (closeTag >= 0) {
					// The loop's i++ then moves past the '>'.
					i = closeTag;
				}
				else {
					length += 1;
				}
			}
			else {
				length += 1;
			}
        }

        return length;
    }

	/// <summary>
	/// Determines whether this instance is touch inside the specified touch cast.
	/// </summary>
	/// <returns><c>true</c> if this instance is touch inside the specified touch cast; otherwise, <c>false</c>.</returns>
	/// <param name="touchCast">Touch cast.</param>
	public bool IsTouchInside(bool touchCast) {
		// Checks this object's rect first, then each gathered zone, and returns on the first hit.
		if (GameUtils.IsPointInsideRectAlt(gameObject, touchCast)) {
			return true;
		}

		if (null != raycastTargetZones) {
			for (int i = 0; i < raycastTargetZones.Length; i++) {
				if (GameUtils.IsPointInsideRectAlt(raycastTargetZones[i].gameObject, touchCast)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Call this to specify the state of the auto-reader button.
	/// </summary>
	/// <param name="show">If set to <c>true</c> then [show].</param>
	public void SetState(bool show) {
		// The bool cast uses Unity's object check, which is false when no CanvasGroup was found or
		// it was destroyed.
		if (((bool)group)) {
			if (show) {
				group.alpha = 1;
				group.interactable = true;
			} else {
				// The hidden state dims the control and blocks interaction but keeps it visible.
				group.alpha = 0.75f;
				group.interactable = false;
			}
		}
	}

	/// <summary>
	/// Initializes this instance. Called when the instance loads.
	/// </summary>
	private void Awake() {
		// Caches components once; playButtonImage stays null when playButtonState is unset, and
		// UpdatePlayButtonSprite then does nothing.
		group = GetComponent<CanvasGroup>();
		if ((null != playButtonState)) {
			playButtonImage = playButtonState.GetComponent<Image>();
		}

		GatherRaycastTargetZones();
	}

	/// <summary>
	/// Resets the progress when the auto-reader is no longer being ticked.
	/// </summary>
	private void Update() {
		// If the caller stops ticking while active, this clears progress so the fill does not
		// freeze. The accumulatedTime > 0 check keeps it from resetting again every frame.
		if (autoReaderActive && (UnityEngine.Time.frameCount - lastUpdateFrame) > 2 && accumulatedTime > 0) {
			accumulatedTime = 0f;
			popTriggered = false;
			textContent = "";
			UpdateRadialProgressBar();
		}
	}

	private void GatherRaycastTargetZones() {
		try {
			List<Transform> raycastZones = new List<Transform>();
			// Passing true includes inactive children; the result also contains this object's own
			// transform.
			Transform[] allTransforms = GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < allTransforms.Length; i++) {
				if ((allTransforms[i].gameObject.name.Equals("TextRaycastZone"))) {
					raycastZones.Add(allTransforms[i]);
				}
			}
			raycastTargetZones = raycastZones.ToArray();
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	/// <summary>
	/// Resets the accumulated time. Also resets the state of the radial selection bar visuals.
	/// </summary>
	private void ResetAccumulatedTime() {
		accumulatedTime = 0f;
		popTriggered = false;
		textContent = "";

		UpdateRadialProgressBar();
	}

	/// <summary>
	/// Updates the radial progress bar.
	/// </summary>
	private void UpdateRadialProgressBar() {
		if ((null != circleFillImage)) {
			// The popTime > 0 check avoids dividing by zero, and Clamp01 keeps the fill within 0
			// to 1.
			if (autoReaderActive && popTime > 0) {
				circleFillImage.fillAmount = Mathf.Clamp01(accumulatedTime / popTime);
			} else {
				circleFillImage.fillAmount = 0;
			}
		}
	}

	/// <summary>
	/// Updates the play button sprite.
	/// </summary>
	private void UpdatePlayButtonSprite() {
		if (null == playButtonImage) {
			return;
		}

		// Speed 1 and any other value use the first sprite; a null choice leaves the current
		// sprite in place.
		Sprite selectedSprite = playButtonSpeed1Sprite;
		if (autoReadSpeed == 2) {
			selectedSprite = playButtonSpeed2Sprite;
		} else if (autoReadSpeed == 3) {
			selectedSprite = playButtonSpeed3Sprite;
		}

		if (null != selectedSprite) {
			playButtonImage.sprite = selectedSprite;
		}
	}

	/// <summary>
	/// Moves the glow overlay under the root canvas as its first child, stretched to fill it. Done only once.
	/// </summary>
	private void ConfigureGlowOverlayAsParentMask() {
		if (rectRootParentSet) {
			return;
		}

		// Set before the try, so a failed move is not tried again.
		rectRootParentSet = true;

		try {
			if ((null != glowOverlay) && (null != transform.parent)) {
				RectTransform rt = glowOverlay.GetComponent<RectTransform>();
				Transform rootTransform = transform.parent;
				// Prefers the root canvas and falls back to the direct parent when there is none.
				Canvas parentCanvas = GetComponentInParent<Canvas>();
				if ((null != parentCanvas)) {
					rootTransform = parentCanvas.rootCanvas.transform;
				}
				glowOverlay.transform.SetParent(rootTransform, false);
				// First sibling renders beneath the root's other children.
				glowOverlay.transform.SetAsFirstSibling();
				if ((null != rt)) {
					// Full-stretch anchors with zero offsets make the overlay cover its new
					// parent.
					rt.anchorMin = Vector2.zero;
					rt.anchorMax = Vector2.one;
					rt.offsetMin = Vector2.zero;
					rt.offsetMax = Vector2.zero;
				}
			}
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}

	private void OnDestroy() {
		try {
			// Once reparented, the overlay is outside this hierarchy and would not be destroyed
			// with it, so it is destroyed here.
			if (rectRootParentSet && (null != glowOverlay)) {
				Destroy(glowOverlay.gameObject);
			}
		} catch (System.Exception ex) {
			GameUtils.LogException3(ex);
		}
	}
}
