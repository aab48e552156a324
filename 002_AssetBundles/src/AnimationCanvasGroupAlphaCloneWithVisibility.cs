/*
 * Each frame, copies a CanvasGroup alpha onto this object's CanvasGroup, zeroing it when the
 * single source is inactive, or averaging a list when no single source is set.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AnimationCanvasGroupAlphaCloneWithVisibility : MonoBehaviour {
	/*put this script to a game object with a canvas group component

	configure this object's canvas group alpha same as source gameobject's canvas group's alpha with additional knowledge of
	instability in it's visibility

	on a scroll view text, for example, it clones the parent alpha and constant visibility information
	*/

	//same as clone, if null uses sourceListAverage
	public CanvasGroup source;
	public List<CanvasGroup> sourceListAverage;

	/// <summary>
	/// Found in Awake; while it is null, Update changes nothing.
	/// </summary>
	CanvasGroup myCanvasGroup;

	// Update is called once per frame
	void Update () {
		if ((null != source) && (null != myCanvasGroup)) {
			// activeSelf reads only the source's own flag, so an inactive parent does not zero the
			// alpha.
			if (!source.gameObject.activeSelf) {
				myCanvasGroup.alpha = 0;
			} else {
				myCanvasGroup.alpha = source.alpha;
			}
			return;
		} else if ((null != sourceListAverage) && (sourceListAverage.Count > 0) && (null != myCanvasGroup)) {
			float sumOfAlpha = 0;
			for (int i = 0; i < sourceListAverage.Count; i++) {
				if (null != sourceListAverage [i]) {
					sumOfAlpha += sourceListAverage [i].alpha;
				}
			}
			// Null entries add nothing but still count in the divisor: alphas 1, 0.5 and a null
			// give 1.5 / 3 = 0.5.
			myCanvasGroup.alpha = sumOfAlpha / sourceListAverage.Count;
		}
	}

	public AnimationCanvasGroupAlphaCloneWithVisibility () {}

	void Awake () {
		myCanvasGroup = this.gameObject.GetComponent<CanvasGroup> ();
	}

	// Use this for initialization
	void Start ()
	{
	}

}
