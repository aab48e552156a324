/*
 * Each frame, copies one source panel's alpha, or the mean of several, onto this object's
 * CanvasGroup, optionally inverted.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class AnimationCanvasGroupAlphaClone : MonoBehaviour
{
	public CanvasGroup source;
	public List<CanvasGroup> sourceListAverage;
	public bool invertValues;

	private CanvasGroup target;

	void Update()
	{
		if(null != source && null != target)
		{
			target.alpha = source.alpha;
		}
		else if(null != sourceListAverage && sourceListAverage.Count > 0 && null != target)
		{
			float value = 0;

			for (int i = 0; i < sourceListAverage.Count; i++) 
			{
				if(null != sourceListAverage[i])
				{
					value += sourceListAverage[i].alpha;
				}
			}

			// Null entries still count in the divisor: alphas 0.8 and null give 0.4.
			target.alpha = value / sourceListAverage.Count;
		}

		if(invertValues && null != target && (null != source || (null != sourceListAverage && sourceListAverage.Count > 0)))
		{
			// Inversion applies after either copy, e.g. 0.3 becomes 0.7.
			target.alpha = Mathf.Clamp01(1.0f - target.alpha);
		}
	}

	void Awake()
	{
		target = gameObject.GetComponent<CanvasGroup>();
	}

	void Start () 
	{
	}
}
