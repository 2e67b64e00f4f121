/*
 * Runs a patrol loop through an AIController. On entry it occupies a waypoint and walks to it. An
 * "OnTargetReached" event then starts a random wait, and during the wait the agent glances at
 * other waypoints. When the wait runs out it picks and walks to the next waypoint. ChangeWaypoint
 * keeps at most one waypoint occupied, releasing the old one first, and OnExit releases the last.
 */
using UnityEngine;
using GalraTix;

public class GoalPatrol : Goal
{
    private AIController m_AIController;
    private AiWaypoint[] m_arrWaypoints;
    private AiWaypoint m_currentWaypoint;

    /// <summary>
    /// Seconds left standing at the waypoint. It stays zero while walking, so Update only counts
    /// down after the arrival event sets it.
    /// </summary>
    private float m_waitTimer;
    private float m_lookAtTimer;
    private AiWaypoint m_lookAtWaypoint;

    public GoalPatrol(AIController controller)
    {
        m_AIController = controller;
        m_arrWaypoints = controller.GetWaypoints();
        m_type = eGoalType.PATROL;
    }

    public override void OnEnter(Brain brain)
    {
        base.OnEnter(brain);

        m_AIController.CancelLookAt();

        ChangeWaypoint(m_AIController.GetRandomWaypoint(10f, true));
        m_AIController.MoveTo(m_currentWaypoint.transform.position, false);
        m_waitTimer = 0;
        m_lookAtTimer = 0;
        m_lookAtWaypoint = null;
    }

    public override void Update()
    {
        base.Update();
		
        if(m_waitTimer > 0)
        {
            m_waitTimer -= Time.deltaTime;
			
			if(m_lookAtWaypoint != null)
			{
            	m_AIController.SetLookAt(m_lookAtWaypoint.transform.position);
			}
            // A new glance target is picked only while more than 5 seconds of waiting remain, so
            // the final seconds keep the last glance; a 4 second wait never re-picks.
            if (m_lookAtTimer > 0 && m_waitTimer > 5f)
            {
                m_lookAtTimer -= Time.deltaTime;
                if(m_lookAtTimer <= 0)
                {
                    m_lookAtTimer = Random.Range(2f, 6f);
                    m_lookAtWaypoint = m_AIController.GetRandomWaypoint(20f, false);
                }
            }

            // The wait crossed zero this frame, so the look-at is dropped and the agent walks to a
            // freshly occupied waypoint.
            if(m_waitTimer <= 0)
            {
                m_AIController.CancelLookAt();

                ChangeWaypoint(m_AIController.GetRandomWaypoint(10f, true));
                m_AIController.MoveTo(m_currentWaypoint.transform.position, false);
            }
        }
    }

    private void ChangeWaypoint(AiWaypoint nextWaypoint)
    {
        if(m_currentWaypoint != null)
        {
            m_currentWaypoint.Free();
        }

        m_currentWaypoint = nextWaypoint;

        if(m_currentWaypoint != null)
        {
            m_currentWaypoint.Occupy();
        }
    }

    public override void OnExit()
    {
        ChangeWaypoint(null);

        base.OnExit();
    }

    public override void OnEvent(AIGenericEvent ev)
    {
        if (ev.eventName == "OnTargetReached")
        {
			m_AIController.Stay();

            // The stop lasts 1 to 30 seconds, and the glance target changes every 2 to 6 seconds.
            m_waitTimer = Random.Range(1f, 30f);
            m_lookAtTimer = Random.Range(2f, 6f);
            m_lookAtWaypoint = m_AIController.GetRandomWaypoint(20f, false);
        }
        else if(ev.eventName == "OnFireRemote")
        {
            Vector3 pos = ev.dataVector;

            // This reacts only during a wait that has a glance target. Clearing the glance keeps
            // Update from overriding the new look direction until the glance timer picks another
            // waypoint.
            if(m_waitTimer > 0 && m_lookAtWaypoint != null)
            {
                m_lookAtWaypoint = null;
                m_lookAtTimer = Random.Range(2f, 6f);

                m_AIController.SetLookAt(pos);
            }
        }
    }
}
