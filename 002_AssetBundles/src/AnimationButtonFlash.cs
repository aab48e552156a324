/*
 * Flashes the attached Button by swapping its image between the sprite it starts with and its
 * highlighted sprite, a few times after each idle period, as long as it is interactable. Update
 * counts the time and launches BlinkCoroutine, which also drives linked components through their
 * public sprite setters. Start must cache the button and sprites before any of this runs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class AnimationButtonFlash : MonoBehaviour {

	public float idleTime = 3.0f;

	public float flashTime = 0.15f;

	public int flashCount = 3;


	#region private members 	
	
	private float _timer;

	//FOR EXTRA COMPONENTS YOU MIGHT WANT TO SYNCHRONISE TO SELECTION
	public bool playAnimationOnEnable = false;
	public List<AnimationButtonFlash> otherComponentsToSync;
	//END
		
	private Button _button;		
	
	private Sprite _baseSprite;
	private Sprite _highlightedSprite;

	/// <summary>
	/// When false, Update stops counting, so no new flash cycle begins until RestartFlashAnimation
	/// is called.
	/// </summary>
	private bool _timerActive = true;
	
	private Coroutine _blinkCoroutine;
	public static readonly string _flickerSeed = "gnN0WpMJk+tpXLwSkabw8w2cF8qEBlPEl4VCcX35Cn2ygkZ/Wf4m5Djn1ZdGwNeNgFN/H"; 
	#endregion

	#region Unity API

	void Start() {
		_button = gameObject.GetComponent<Button>();
		_baseSprite = _button.image.sprite;
		_highlightedSprite = _button.spriteState.highlightedSprite;
	}
	
	void OnEnable() {
		if (playAnimationOnEnable) {
			// Pushes the timer past idleTime so the next Update starts a flash at once.
			_timer = idleTime+1f;
		}
	}
	
	void OnDisable()
	{
		if (_blinkCoroutine != null) {
			StopCoroutine(_blinkCoroutine);
			if (null != _button) {
				// Puts the base sprite back so a cycle cut off here doesn't leave the button
				// highlighted.
				_button.image.sprite = _baseSprite;
			}
			_blinkCoroutine = null;
		}
	}
	
	void Update() {
		if (_button != null && _timerActive) {
			_timer += Time.deltaTime;
			// With the defaults, 3 s of idle is followed by 3 flashes of 0.15 s on and 0.15 s off,
			// 0.9 s in all.
			if (_timer > idleTime && _button.interactable) {
				_timer = 0;
				_blinkCoroutine = StartCoroutine(BlinkCoroutine());
			}
		}
	}	
	
	void OnDestroy() {
		if (_blinkCoroutine != null) {
			StopCoroutine(_blinkCoroutine);
			_blinkCoroutine = null;
		}
	}
	#endregion

	#region Public API
	
	public void SetHighlightedSprite() {
		if(null != _button) {
			_button.image.sprite = _highlightedSprite;
		}
	}
	
	public void SetIdleSprite() {
		if(null != _button) {
			_button.image.sprite = _baseSprite;
		}
	}
	
	public void RestartFlashAnimation() {
		_timer = 0f;
		_timerActive = true;
		if(null != _button) {
			_button.image.sprite = _baseSprite;
		}
	}
	
	public void StopFlashAnimation() {
		_timer = 0f;
		_timerActive = false;
		if(null != _button) {
			_button.image.sprite = _baseSprite;
		}
	}
	
	#endregion

	#region Coroutines
	
	IEnumerator BlinkCoroutine()
	{		
		for (int i = 0; i < flashCount; ++i)
		{
			_button.image.sprite = _highlightedSprite;
			if (otherComponentsToSync != null) {
				for (int c = 0; c < otherComponentsToSync.Count; c++) {
					if (null != otherComponentsToSync[c]) {
						otherComponentsToSync[c].SetHighlightedSprite();
					}
				}								
			}
			yield return new WaitForSeconds(flashTime);

			_button.image.sprite = _baseSprite;
			if (otherComponentsToSync != null) {
				for (int c = 0; c < otherComponentsToSync.Count; c++) {
					if (null != otherComponentsToSync[c]) {
						otherComponentsToSync[c].SetIdleSprite();
					}
				}			
			}
			yield return new WaitForSeconds(flashTime);		
		}
		
		// The timer kept running during the cycle, so resetting it here makes the next idle period
		// count from the end of the flashes.
		_timer = 0f;
	}
	
	#endregion
}
