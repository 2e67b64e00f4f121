using System;
using System.Collections.Generic;
using UnityEngine;
using GalraTix;

/// <summary>
/// Bot controller: walks with its NavMeshAgent, tells its Brain when a walk ends, turns toward a
/// look-at point while standing, and patrols the level's waypoints from Start.
/// </summary>
public class AIController : MonoBehaviour
{
	public enum AiDifficulty
	{
		EASY,
		NORMAL,
		HARD
	}
	public AiDifficulty difficulty = AiDifficulty.NORMAL;
	public float walkSpeed = 3f;
	public float runSpeed = 6f;
	public float rotationSpeed = 120f;

	[NonSerialized]
	public string weapon = string.Empty;
	[NonSerialized]
	public float weaponDamageFactor = 1f;

	private AiWaypoint[] waypoints;
	private Brain brain;
	private UnityEngine.AI.NavMeshAgent navMeshAgent;
	private bool moving;
	private bool lookAt;
	private Vector3 lookPos;

	void Awake()
	{
		brain = GetComponent<Brain>();
		navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
		waypoints = Array.ConvertAll(FindObjectsOfType(typeof(AiWaypoint)), o => (AiWaypoint)o);
	}

	void Start()
	{
		brain.SetGoal(new GoalPatrol(this));
		EventsManager.Register(OnEvent);
	}

	void OnDestroy()
	{
		EventsManager.UnRegister(OnEvent);
	}

	// At its own death the bot stops, keeps its facing and frees its waypoint.
	private void OnEvent(EventsManager sender, GameEventArgs _event)
	{
		if (_event.nType == eEventType.PLAYER_DEAD && _event.obj1 == gameObject)
		{
			brain.ClearGoals();
			Stay();
			CancelLookAt();
		}
	}

	void Update()
	{
		// Arrival is tested as in ZombieAiController: no pending path, inside the stopping
		// distance, and no path left or no velocity.
		if (moving)
		{
			if (!navMeshAgent.pathPending && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
			{
				if (!navMeshAgent.hasPath || navMeshAgent.velocity.sqrMagnitude == 0f)
				{
					moving = false;
					brain.OnEvent(new AIGenericEvent("OnTargetReached"));
				}
			}
		}
		else if (lookAt)
		{
			Vector3 diffFlat = lookPos - transform.position;
			diffFlat.y = 0;
			diffFlat.Normalize();
			float yAngle = UtilsMath.NormalizeAngle(Quaternion.FromToRotation(transform.forward, diffFlat).eulerAngles.y);
			float angleDelta = rotationSpeed * Time.deltaTime * Mathf.Sign(yAngle);
			transform.Rotate(0, Mathf.Abs(angleDelta) < Mathf.Abs(yAngle) ? angleDelta : yAngle, 0);
		}
	}

	public AiWaypoint[] GetWaypoints()
	{
		return waypoints;
	}

	/// <summary>
	/// A random waypoint at least distance away (and unclaimed when onlyFree); when none is, any
	/// waypoint. Null only when the level has none.
	/// </summary>
	public AiWaypoint GetRandomWaypoint(float distance, bool onlyFree)
	{
		List<AiWaypoint> candidates = new List<AiWaypoint>();
		foreach (AiWaypoint waypoint in waypoints)
		{
			if (Vector3.Distance(waypoint.transform.position, transform.position) >= distance && (!onlyFree || waypoint.IsFree()))
				candidates.Add(waypoint);
		}
		if (candidates.Count == 0)
			candidates.AddRange(waypoints);
		return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
	}

	public void MoveTo(Vector3 pos, bool running)
	{
		lookAt = false;
		moving = true;
		navMeshAgent.isStopped = false;
		navMeshAgent.speed = running ? runSpeed : walkSpeed;
		navMeshAgent.SetDestination(pos);
	}

	public void Stay()
	{
		moving = false;
		navMeshAgent.isStopped = true;
	}

	public void SetLookAt(Vector3 pos)
	{
		lookPos = pos;
		lookAt = true;
	}

	public void CancelLookAt()
	{
		lookAt = false;
	}

	void SetWeapon(string weaponName)
	{
		weapon = weaponName;
	}

	void SetWeaponDamageFactor(float factor)
	{
		weaponDamageFactor = factor;
	}
}
