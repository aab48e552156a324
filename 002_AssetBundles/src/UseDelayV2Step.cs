/*
 * A two-state progress step for cutscene sequences, built on CutsceneStep. It starts at start and
 * moves to done through Advance, after which Advance changes nothing. IsAtTarget compares the
 * state's integer value (start 0, done 1) with target2 from the base class. IsBlocking always
 * returns false, and GetStateName returns the enum name.
 */
using System;

/** @defgroup DEFINED_REPRESENTATIONS 정의 표현 객체 그룹
*	조건/패턴/상태 전이를 표기하는 정의 표현 객체 클래스들을 포함하는 그룹.
*	@{ */

/** @class UseDelayV2Step
*	@brief 간단한 조건 판단을 위한 정의 표현 객체 클래스 파생 작업.
*	@see CutsceneStep */
public class UseDelayV2Step : CutsceneStep
{
	/** @enum ProgressState
	*	@brief 간단한 플래그 스테이트. */
	public enum ProgressState { start, done, }

	/** @var CurrentState
	*	@brief 간단한 조건이 필요한 포인트. 임시 스테이지(stage) 역할. @see ProgressState */
	public ProgressState CurrentState = ProgressState.start;
	
	/** @fn UseDelayV2Step
	*	@brief 생성자 함수. 명령 타입을 useDelayV2로 설정. */
	public UseDelayV2Step(string reference)
	{
		// Every UseDelayV2Step carries the useDelayV2 command type, whatever reference string is
		// passed.
		Type = CutsceneStep.CommandType.useDelayV2;
	}
	
	/** @fn
	*	@brief 조건검색하는 고유 정의 최대값(Point)에 도달했는지 여부를 반환. */
	public override bool IsAtTarget() { return (int)CurrentState == target2; }
	/** @fn
	*	@brief 조건검색하는 고유 정의 포인터(Index)를 반환. */
	public override string GetStateName() { return CurrentState.ToString(); }
	/** @fn
	*	@brief 시작 플래그 이외의 조건 값일때 True를 반환작업. 내부적으로 최대값 반환 작업만 담당. */
	public override bool IsDone() { return CurrentState == ProgressState.done; }
	/** @fn
	*	@brief 모든 조건에 때해 준비가 부족한지 검사. 항상 False를 반환. */
	public override bool IsBlocking() { return false; }
	/** @fn
	*	@brief 주어진 값 만큼 증가시켜 주는 기능. 증가시켜 주는 기능은 최대 값(Index 포인터가 증가할 수 없는 최대값)에 도달하지 않을때 한정해서만 동작작업. */
	public override void Advance(int amount = 1) { if (IsDone()) { } else { CurrentState = (ProgressState)((int)CurrentState + amount); } }
}

/** @} */
