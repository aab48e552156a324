/*
 * Enlarges a UI element's RectTransform when the screen's height-over-width ratio drops below
 * 1.3333, so wide artwork covers the full width, and can shift it vertically to match. Awake
 * records the starting scale and anchored position. Start, and OnEnable when rescaleOnEnable is
 * set, call ScaleToFitScreen unless isIdleState is true. ScaleToFitScreen always scales from the
 * recorded originals, and once the enlargement is no longer needed it restores them. The static
 * helpers compute the same factor for callers that scale elements by hand.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

//make that wide images cover all the screen, instead of showing white left/right sides
public class WideScreenScaler : MonoBehaviour
{
	public bool rescaleOnEnable;
	public VerticalAnchor verticalOffsetFactorOverride = VerticalAnchor.doNotOverride;
	public float verticalOffsetFactor = -0.5f;//note: -1 means the element becomes completely off-screen vertically
	public float assetWidthHd = 1440; //if the asset has originally been designed with a different resolution than 1440, modify this value to correspond to the original width of the asset at 1440 screen width scale
	public bool isIdleState;
	static public bool showLogs = true;
	
	private RectTransform myRectTransform;

	private bool scaledOnceAlready = false;
	private float newVerticalOffsetFactor = 0f;
	
	private Vector3 originalScale = new Vector3(1f, 1f, 1f); 
	private Vector2 rectCenterDelta = new Vector2(0f, 0f); 
	private Vector3 newScale = new Vector3(1f, 1f, 1f); //the new scale calculated on awake or when the resolution changes
	private Vector2 rectCenterPosition = new Vector2(0f, 0f);

	/// <summary>
	/// A ratio of 1.2 with assetWidthHd 1440 gives 1920/1440/1.2 ≈ 1.111, so x and y are multiplied
	/// while z is kept. At a ratio of 1.3333 or more, or with a factor of 1.001 or less, the input
	/// comes back unchanged.
	/// </summary>
	public static Vector3 CalculateNewScaleUtil(Vector3 originalScale, float assetWidthHd=1440){ //util method for manual scaling
		
		if(DisplayTuning.AspectRatioHeightOverWidthI() < 1.3333334f){
			var scaleFactor = Mathf.Abs(1920f/assetWidthHd / DisplayTuning.AspectRatioHeightOverWidthI());
			if(scaleFactor > 1.001f){ //rounding due to floating point errors
				if(showLogs) GameUtils.LogDebugIfEnabled("WideScreenScaler.CalculateNewScaleUtil(): returned a " + scaleFactor + " scale");
				return new Vector3(originalScale.x * scaleFactor, originalScale.y * scaleFactor, originalScale.z);
			}
			else return originalScale;
		}
		else return originalScale;
	}
	
	public static float CalculateNewScaleUtil(float assetWidthHd=1440){ //Util method for manual scaling
		// Passing a unit scale makes the x component the bare factor, or 1 when no enlargement
		// applies.
		return CalculateNewScaleUtil(new Vector3(1f,1f,1f),assetWidthHd).x;
	}

	public static bool ScreenIsTooWide(float assetWidthHd=1440){
		// The threshold here is 1920/assetWidthHd, which matches the 1.3333 used by the scaling
		// code only when assetWidthHd is 1440.
		return (DisplayTuning.AspectRatioHeightOverWidthI() < (1920.0f/assetWidthHd)) ? true : false;
	}

	void Awake()
	{  
		myRectTransform = gameObject.GetComponent<RectTransform>();
		
		// Scaling always multiplies these captured values, so repeated calls never compound.
		originalScale = newScale = myRectTransform.localScale;
		rectCenterPosition = myRectTransform.anchoredPosition;
	}
	
	void OnEnable()
	{  
		if(isIdleState) return;

		if(rescaleOnEnable)
			ScaleToFitScreen();
	}
	void Start()
	{  
		if(isIdleState) return;
		
		ScaleToFitScreen();
	}
	
	public Vector2 GetNewAnchoredPosition(){
		return rectCenterDelta;
	}
	
	public Vector3 GetNewScale(){
		return newScale;
	}

	 void ScaleToFitScreen(){ 
		if(DisplayTuning.AspectRatioHeightOverWidthI() < 1.3333334f){ //screen is wider than target aspect ratio ie 16:9
			var scaleFactor = Mathf.Abs(1920f/assetWidthHd / DisplayTuning.AspectRatioHeightOverWidthI());
			if(scaleFactor > 1.001f){ //rounding due to floating point errors
				newScale = new Vector3(originalScale.x * scaleFactor, originalScale.y * scaleFactor, originalScale.z);
				LayoutHelper.SetLocalScale(myRectTransform, newScale.x, newScale.y, newScale.z);
				// A previous vertical offset is undone by restoring the stored position first, so
				// offsets never stack across repeated calls.
				if(Mathf.Abs(newVerticalOffsetFactor) > 0.001f){
					LayoutHelper.SetAnchoredPosition(myRectTransform, rectCenterPosition);//reset the original position (stored above) to be sure we can scale up as many times as we want
				}
				//check for a new vertical offset factor for this width
				newVerticalOffsetFactor = verticalOffsetFactor;
				// The override's integer value is divided by 100, so a value of 50 would give 0.5.
				if(verticalOffsetFactorOverride != VerticalAnchor.doNotOverride)
					newVerticalOffsetFactor = ((int)verticalOffsetFactorOverride)/100f;
				//apply the vertical offset factor
				if(Mathf.Abs(newVerticalOffsetFactor) > 0.001f){
					//add any vertical offset that resulted from the scaling up
					LayoutHelper.OffsetAnchoredPosition(myRectTransform, new Vector2(0f, newVerticalOffsetFactor*1366f*(scaleFactor-1f)));
				}
				// GetNewAnchoredPosition returns this position.
				rectCenterDelta = myRectTransform.anchoredPosition;
				// This flag lets a later call with a factor of 1.001 or less, or a narrower
				// screen, restore the originals.
				scaledOnceAlready = true;
				if(showLogs) GameUtils.LogDebugIfEnabled("WideScreenScaler(): applied a " + scaleFactor + " scale to object " + gameObject.name);
			}
			else if(scaledOnceAlready){ //this means that a previous scaling occured with an existing scaleFactor != 1, which should be reverted:
				LayoutHelper.SetLocalScale(myRectTransform, originalScale.x, originalScale.y, originalScale.z);
				if(Mathf.Abs(newVerticalOffsetFactor) > 0.001f){
					LayoutHelper.SetAnchoredPosition(myRectTransform, rectCenterPosition);
				}
				rectCenterDelta = rectCenterPosition;
				//reset values
				newScale = originalScale;
				scaledOnceAlready = false;
				if(showLogs) GameUtils.LogDebugIfEnabled("WideScreenScaler(): reverted scale to original");
			}
		}
		else if(scaledOnceAlready){ //revert the scaling in this case too!
			LayoutHelper.SetLocalScale(myRectTransform, originalScale.x, originalScale.y, originalScale.z);
			if(Mathf.Abs(newVerticalOffsetFactor) > 0.001f){
				LayoutHelper.SetAnchoredPosition(myRectTransform, rectCenterPosition);
			}
			rectCenterDelta = rectCenterPosition;
			//reset values
			newScale = originalScale;
			scaledOnceAlready = false;
			if(showLogs) GameUtils.LogDebugIfEnabled("WideScreenScaler(): reverted scale to original");
		}
	}
}
