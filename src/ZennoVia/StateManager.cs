using UnityEngine;
using System.Collections.Generic;
using ZennoVia;

namespace ZennoVia
{
	/// <summary>
	/// FSM 상태 패턴을 구현한 클래스
	/// 
	/// 이벤트에 의한 상태 변경 시 이 클래스의 ChangeState() 함수를 통해 상태 전이함.
	/// State 클래스를 상속받은 클래스들만을 이 클래스에 붙일 수 있기 때문에,
	/// 비어있는 다른 GameObject에 붙여 실행가능하다.
	/// 
	/// 기본적으로 첫번째로 등록된 상태가 active 되며, Execute함수가 Update() 안에 있기
	/// 때문에 실행시 바로 작동한다.
	/// </summary>
	public class StateManager : MonoBehaviour
	{
		private List<State> stateList;
		
		[SerializeField] private State currentState;
		EnumList.STATE_TYPE currentStateType;
		
		private State beforeState;
		private EnumList.STATE_TYPE beforeStateType;

		public State CurrentState
		{
			get { return currentState; }
		}
		
		public EnumList.STATE_TYPE CurrentStateType
		{
			get { return currentStateType; }
		}
		
		public State BeforeState
		{
			get { return beforeState; }
		}
		
		public EnumList.STATE_TYPE BeforeStateType
		{
			get { return beforeStateType; }
		}

		public StateManager()
		{
			stateList = new List<State>(); // 상태 리스트를 생성한다.

			// 리스트에 상태가 없을경우 가장 먼저 리스트에 추가된
			// 상태를 currenState로 하여 Execute 하도록 한다.
		}

		public void AddState(State state)
		{
			// The first state added becomes current without Enter being called.
			if(stateList.Count == 0)
			{
				stateList.Add(state);
				currentState = state;
				currentStateType = state.StateType;
			}
			else
				stateList.Add(state);
		}

		public void RemoveState(EnumList.STATE_TYPE type)
		{
			foreach(State tmpState in stateList)
			{
				if(tmpState.StateType == type)
				{
					// Removing inside foreach is only allowed because break follows at once. Only
					// the first match is removed, and currentState is left unchanged.
					stateList.Remove(tmpState);
					break;
				}
			}
		}
		
		// 상태 변경 함수
		public void ChangeState(State state )
		{
			// 처음 실행 상태에서 변경이 될 경우 Exit를 실행하지 않기 위해
			// 상태 리스트에 상태가 존재하는지 확인 후 실행
			if(stateList.Count == 0)
			{
				// On an empty list the state becomes current with neither Exit nor Enter called.
				// Later changes do not add the new state to the list, so ReturnState cannot find
				// it.
				stateList.Add(state);
				currentState = state;
				currentStateType = state.StateType;
				return;
			}
			
			// 현재 상태를 백업
			beforeState = currentState;
			// Only one step of history is kept; each change overwrites it.
			beforeStateType = currentState.StateType;
			// 이전 상태의 남아있는 업무 처리
			beforeState.Exit();
			// 새로운 상태로 변경
			currentState = state;
			currentStateType = state.StateType;
			currentState.Enter();
		}
		
		public State ReturnState(int stateNum)
		{
			foreach(State tmpState in stateList)
			{
				// stateNum is matched against the enum's integer value. The first match wins, and
				// null is returned when none matches.
				if(stateNum == (int)tmpState.StateType)
				{
					return tmpState;
				}
			}
			
			return null;
		}
		
		// 매 프레임 실행
		void Update()
		{
			// Unity's bool check is false for a null or destroyed State.
			if(currentState)
				currentState.Execute();
		}
	}
}
