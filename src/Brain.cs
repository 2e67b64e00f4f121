using UnityEngine;

namespace GalraTix
{
	/// <summary>
	/// Runs one active goal: SetGoal exits the old goal and enters the new one, and a goal marked
	/// to be removed is dropped after its Update.
	/// </summary>
	public class Brain : MonoBehaviour
	{
		private Goal m_goal;

		void Update()
		{
			Goal goal = m_goal;
			if (goal == null)
				return;
			goal.Update();
			if (goal.m_markedToRemove && m_goal == goal)
			{
				m_goal = null;
				goal.OnExit();
			}
		}

		void OnDestroy()
		{
			ClearGoals();
		}

		public void SetGoal(Goal goal)
		{
			ClearGoals();
			m_goal = goal;
			goal.OnEnter(this);
		}

		public bool HasGoal(eGoalType type)
		{
			return m_goal != null && !m_goal.m_markedToRemove && m_goal.m_type == type;
		}

		public void ClearGoals()
		{
			Goal goal = m_goal;
			m_goal = null;
			if (goal != null)
				goal.OnExit();
		}

		public void OnEvent(AIGenericEvent ev)
		{
			if (m_goal != null)
				m_goal.OnEvent(ev);
		}
	}
}
