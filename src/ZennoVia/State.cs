using UnityEngine;
using ZennoVia;

namespace ZennoVia
{
	/// <summary>
	/// 각 상태 종류에 대한 추상 클래스.
	/// 
	/// 현재 상태와 변경될 상태 사이의 관계 대한 처리는 여기서 다루지 않고
	/// 스테이트 매니져클래스 내에서 이루어진다.
	/// 
	/// 상태는 각각 스테이트 매니져로 부터 StateType을 얻어와
	/// 나의 상태를 파악하고, 상태변경이 일어나면 Enter, Execute, Exit 메소드를 순서대로 실행
	/// </summary>
	public abstract class State : MonoBehaviour
	{
		/// <summary>
		/// Subclasses must set this themselves; otherwise it stays at the enum's default value.
		/// </summary>
		protected EnumList.STATE_TYPE stateType;
		
		public EnumList.STATE_TYPE StateType 
		{
			get{ return stateType;}
		}
		
		/// <summary>
		/// StateManager calls Exit on the old state, then Enter on the new one, and Execute every
		/// frame while this state is current.
		/// </summary>
		public abstract void Enter();
		public abstract void Execute();
		public abstract void Exit();
	}
}
