/*
 * Keeps this object's active state the inverse of the tracked source object's, applying the same
 * rule once at Start and then every frame in Update. When both are active, this object is turned
 * off. When both are inactive, it is turned on.
 */
using UnityEngine;

/// <summary>
/// [EN] Active state inverter of an object based on another object activity state.
/// [KR] 다른 오브젝트의 활성 상태에 따라 현재 오브젝트의 활성 상태를 반전시키는 제어 스크립트.
/// </summary>
public class ObjectActivityStateInverter : MonoBehaviour
{
	/// <summary>
	/// When left null, both Start and Update skip all checks, so this object's state is never
	/// changed.
	/// </summary>
	public GameObject sourceObjectToTrack = null; // 활성 상태를 추적할 다른 소스 오브젝트.
	
	
	/// <summary>
	/// [EN] Initialization function. Called right after all Awake functions are invoked.
	/// [KR] 초기화 함수. 모든 Awake 함수가 호출된 직후에 호출됨.
	/// </summary>
	private void Start()
	{
		// 비어있는 주시 대상 오브젝트 참조에 대한 예외 처리.
		if(null != sourceObjectToTrack)
		{
			// [EN] Inverts the active state of the currently controlled object based on the sourceObjectToTrack state.
			// [KR] 주어진 트리가 되는 오브젝트의 상태에 따라 현재 제어중인 오브젝트의 상태를 반전시킴.
			if( sourceObjectToTrack.activeSelf == true  && gameObject.activeSelf == true) { gameObject.SetActive(false); return; }
			// A mixed pair (one active, one inactive) already satisfies the inverse, so neither
			// check changes anything for it.
			if( sourceObjectToTrack.activeSelf == false && gameObject.activeSelf == false) { gameObject.SetActive(true);		}
		}
	}


	/// <summary>
	/// [EN] This method is called every frame (Within the standard Unity MonoBehaviour):
	/// [KR] 이 메서드는 프레임마다 호출됨 (기본 유니티 모노비헤이비어 내부):
	/// </summary>
	private void Update()
	{
		// 비어있는 주시 대상 오브젝트 참조에 대한 예외 처리.
		if(null != sourceObjectToTrack)
		{
			// [EN] Inverts the active state of the currently controlled object based on the sourceObjectToTrack state.
			// [KR] 주어진 트리가 되는 오브젝트의 상태에 따라 현재 제어중인 오브젝트의 상태를 반전시킴.
			if( sourceObjectToTrack.activeSelf == true  && gameObject.activeSelf == true) {	gameObject.SetActive(false); return; }
			// Re-checked every frame so that later changes to the source's activeSelf are
			// followed.
			if( sourceObjectToTrack.activeSelf == false && gameObject.activeSelf == false) { gameObject.SetActive(true);			}
		}
	}
}
