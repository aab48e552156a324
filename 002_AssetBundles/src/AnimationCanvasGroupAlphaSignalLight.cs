/*
 * Blinks a CanvasGroup by switching its alpha between 0 and 1. On enable the group is hidden, and
 * after the start offset it blinks a set number of times. It then stays fully visible for
 * lightTimelifeAtEnd and repeats with no start offset while the object stays active. Disabling
 * stops the coroutine, and the next enable restores the configured offset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// [ko] 캔버스 그룹(CanvasGroup) 기반의 시간차 깜빡임 재생 제어 스크립트.
/// [en] Canvas group(CanvasGroup)-based deviation animation replay control script.
/// </summary>
[ExecuteInEditMode] 
public class AnimationCanvasGroupAlphaSignalLight : MonoBehaviour 
{
	private CanvasGroup	cachedCanvasGroup		= null;						// [ko] 알파 제어를 시도할 캔버스 그룹(캐시).
	private float		originalTimeOffsetAtStart 		= 0.0f;						// [ko] 캐시 데이터에 대한 시작 간격.
	private Coroutine 	updateAnimationCoroutine = null;					// [ko] 간극 애니메이션은 코루틴으로 동작.
	
	public int 		signals 				= 3;							// [ko] 깜빡이는 라이트의 총 개수.
	public float 	timeOffsetAtStart 		= 2.0f;							// [ko] 시작하기 전에 기다리는 시간(초).
	public float 	lightTimelifeAtEnd 		= 2.0f;							// [ko] 실행의 끝점에 도달했을 때 종료할 때까지 대기시간(초).
	public float 	timeUpdateInterval 		= 3.0f;							// [ko] 한 세트 실행하는 전체 시간(초).
	
	
	/// <summary>
	/// [ko] 재생 준비.
	/// [en] Preparing for playback.
	/// </summary>
	private void Awake()
	{
		cachedCanvasGroup		  = gameObject.GetComponent<CanvasGroup>();
		// This captures the inspector value, because repeat cycles set timeOffsetAtStart to zero.
		originalTimeOffsetAtStart = timeOffsetAtStart;
	}
	
	
	/// <summary>
	/// [ko] 게임 오브젝트가 활성화됨과 동시에 재생 개시.
	/// [en] Simultaneous with the game object being activated.
	/// </summary>
	private void OnEnable()
	{
		// Without a CanvasGroup on this object, no animation starts and only a debug log is
		// written.
		if(null != cachedCanvasGroup)
		{
			cachedCanvasGroup.alpha = 0.0f;
			// Restored so each activation waits the full configured delay again, not the zero left
			// by a previous repeat.
			timeOffsetAtStart = originalTimeOffsetAtStart;
			updateAnimationCoroutine = StartCoroutine(Cor_AnimateOverTime());
		}
		else { GameUtils.LogDebugIfOn("Forgot to attach a CanvasGroup script to game object before using AnimationCanvasGroupAlphaSignalLight?"); }
	}
	
	
	/// <summary>
	/// [ko] 재생 코루틴.
	/// [en] Playback coroutines.
	/// </summary>
	private IEnumerator Cor_AnimateOverTime()
	{
		int pulse 		= 0;
		// With the defaults, |3.0 − 2.0| / 3 ≈ 0.333 s for each on and each off phase. Three
		// pulses then take 2 s, followed by the 2 s visible hold.
		float newTime 	= Mathf.Abs(timeUpdateInterval - lightTimelifeAtEnd) / signals;

		yield return new WaitForSeconds(timeOffsetAtStart);

		// 간격을 두고 깜빡임.
		for(pulse = 0; pulse < signals; pulse++)
		{
			cachedCanvasGroup.alpha = 1.0f;
			yield return new WaitForSeconds(newTime);
			cachedCanvasGroup.alpha = 0.0f;
			yield return new WaitForSeconds(newTime);
		}
		
		pulse = 0;
		// After the last pulse the group is left visible for the hold period.
		cachedCanvasGroup.alpha = 1.0f;
		yield return new WaitForSeconds(lightTimelifeAtEnd);
		
		// 새로운 재생.
		if(true == gameObject.activeSelf)
		{
			timeOffsetAtStart = 0.0f;
			// Each cycle starts the next one as a new coroutine, keeps its handle and ends, so
			// blinking continues until the object is disabled.
			updateAnimationCoroutine = StartCoroutine(Cor_AnimateOverTime());
			yield break;
		}
	}
	
	
	/// <summary>
	/// [ko] 강제로 재생을 종료해야할 시점.
	/// [en] When to force playback to end.
	/// </summary>
	private void OnDisable()
	{
		// The handle is cleared so a later OnEnable starts from a fresh coroutine.
		if(null != updateAnimationCoroutine) { StopCoroutine(updateAnimationCoroutine); }
		updateAnimationCoroutine = null;
	}
}
