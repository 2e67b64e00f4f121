// Stand-in for UnityEngine.AI.NavMeshAgent without a nav mesh: the agent walks a straight line to
// its destination at its speed, facing the way it walks.

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus
	{
		PathComplete, PathPartial, PathInvalid
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public bool isStopped;

		private Vector3 m_destination;
		private bool m_hasPath;
		private Vector3 m_velocity;

		public bool hasPath { get { return m_hasPath; } }
		/// <summary>
		/// Unity reports a pending path while one is being computed, and a partial or invalid
		/// status when the target cannot be reached; here a path is never pending and is always
		/// complete.
		/// </summary>
		public bool pathPending { get { return false; } }
		public Vector3 velocity { get { return m_velocity; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

		public float remainingDistance
		{
			get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; }
		}

		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			m_hasPath = true;
			return true;
		}

		public void Resume()
		{
			isStopped = false;
		}

		private void Update()
		{
			m_velocity = Vector3.zero;
			if (!m_hasPath || isStopped)
				return;
			Vector3 from = transform.position;
			Vector3 toGo = m_destination - from;
			float distance = toGo.magnitude;
			float step = speed * Time.deltaTime;
			if (distance > stoppingDistance && step > 0f)
			{
				Vector3 to = step >= distance ? m_destination : from + toGo / distance * step;
				transform.position = to;
				Vector3 flatDir = new Vector3(toGo.x, 0f, toGo.z);
				// The agent turns to face its heading at once, and angularSpeed is never read;
				// Unity instead turns the agent at that rate.
				if (flatDir.sqrMagnitude > 1e-8f)
					transform.rotation = Quaternion.FromToRotation(Vector3.forward, flatDir);
				m_velocity = (to - from) / Time.deltaTime;
				distance = Vector3.Distance(to, m_destination);
			}
			if (distance <= stoppingDistance || distance <= 1e-4f)
			{
				m_hasPath = false;
				m_velocity = Vector3.zero;
			}
		}
	}
}
