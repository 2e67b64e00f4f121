using UnityEngine;

namespace GalraTix
{
	/// <summary>
	/// One behaviour a Brain runs. The Brain calls OnEnter when the goal becomes active, Update
	/// every frame and OnExit when the goal is replaced, cleared or marked to be removed.
	/// </summary>
	public class Goal
	{
		protected internal eGoalType m_type;
		protected GameObject m_gameObject;
		internal bool m_markedToRemove;

		public virtual void OnEnter(Brain brain)
		{
			m_gameObject = brain.gameObject;
		}

		public virtual void Update()
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void OnEvent(AIGenericEvent ev)
		{
		}

		protected void MarkToRemove()
		{
			m_markedToRemove = true;
		}
	}
}
