/*
 * Provides the attack goal for a zombie's brain. On entry the controller starts following the
 * target. Each frame the goal attacks when the target is within attackDist, or after an
 * OnTargetReached event, and then waits one second before it may attack again. A walking zombie
 * that is not crawling and not fast also rolls now and then to switch to running and back. An
 * ActorDead event for the target clears it, and the next Update marks the goal for removal.
 */
using UnityEngine;
using GalraTix;

public class ZombieGoalAttack : GalraTix.Goal
{
	public ZombieGoalAttack(ZombieAiController controller, GameObject target, bool fastAttack = false)
	{
		m_AIController = controller;
		m_target = target;
		m_type = GalraTix.eGoalType.ATTACK;
		m_attackFast = fastAttack;
		m_crawling = controller.crawling;
		// Only normal walkers get the run-fast timer. Crawlers and fast attackers keep their
		// movement mode.
		if (!m_crawling && !m_attackFast)
		{
			m_runFastTimer = Random.Range(9.0f, 15.0f);
			// The chance to start running is 10 plus a quarter of the level, kept between 10 and
			// 20 percent. For example, level 20 gives 15 and level 40 or higher gives 20.
			m_runFastPercent = Mathf.Clamp(10 + 0.25f * controller.level, 10, 20);
		}
	}
	
	public override void OnEnter(GalraTix.Brain brain)
	{
		base.OnEnter(brain);
		m_AIController.Stay();
		m_attackTimer = 0;
		m_AIController.FollowTarget(m_target, m_attackFast);		
		targetReached = false;		
	}
	public override void Update()
	{
		base.Update();
		if (m_target == null)
		{
			MarkToRemove();
			return;
		}
		m_attackTimer += Time.deltaTime;
		// Nothing below runs while an attack is in progress, so the cooldown only counts down
		// between attacks.
		if (!m_AIController.m_attacking)
		{
			if (m_canAttackTimer > 0)
			{
				m_canAttackTimer -= Time.deltaTime;
			}
			Vector3 diff = m_target.transform.position - m_gameObject.transform.position;
			diff.y = 0;//height check disabled
			float dist = diff.magnitude;			
			// targetReached lets an attack start from up to 10 units away, as checked in OnEvent,
			// even when that is beyond attackDist.
			if (dist < m_AIController.attackDist || targetReached)
			{
				if (m_canAttackTimer <= 0)
				{
					m_AIController.AttackTarget();
					m_canAttackTimer = 1; //cant attack shortly after attack is made, since animation wont be done yet			
					hasAttacked = true;
					targetReached = false;
				}
				else
				{
					// During the cooldown the zombie only turns to face the target.
					m_AIController.SetLookAt(m_target.transform.position);
				}
			}
			else
			{
				if (!m_crawling && !m_attackFast)
				{
					if (m_runFastTimer > 0)
					{
						m_runFastTimer -= Time.deltaTime;
					}
					else
					{
						// When the timer runs out, a zombie that is already running drops back to
						// normal following for 15 to 25 seconds. Otherwise it rolls 0 to 100. With
						// m_runFastPercent 15, a roll below 15 makes it run for 20 to 40 seconds.
						if (m_AIController.animationState == "run")
						{
							m_AIController.FollowTarget(m_target, false);
							targetReached = false;
							m_runFastTimer = Random.Range(15.0f, 25.0f);
						}
						else
						{
							float r0 = Random.Range(00.0f, 100.0f);
							if (r0 < m_runFastPercent)
							{
								m_AIController.FollowTarget(m_target, true);
								targetReached = false;
								m_runFastTimer = Random.Range(20.0f, 40.0f);
							}
							else
							{
								m_runFastTimer = Random.Range(15.0f, 25.0f);
							}
						}						
					}
				}
				// Restarts the chase from any state other than run or walk, such as idle.
				if ((m_AIController.animationState != "run") && (m_AIController.animationState != "walk"))
				{					
					m_AIController.FollowTarget(m_target, m_attackFast);
					targetReached = false;					
				}
				
			}
		}
	}
	public override void OnExit()
	{
		base.OnExit();
		// Clears the look-at set during the cooldown and stops the zombie when the goal ends.
		m_AIController.CancelLookAt();
		m_AIController.Stay();
	}
	public override void OnEvent(AIGenericEvent ev)
	{				
		if (ev.eventName == "OnTargetReached" && m_target != null)
		{			
			Vector3 diff = m_target.transform.position - m_gameObject.transform.position;
			diff.y = 0;//height check disabled
			float dist = diff.sqrMagnitude;			
			// Squared distances are compared, so 10 * 10 means within 10 units horizontally.
			if (dist < 10 * 10)
				targetReached = true;
		}
		else if (ev.eventName == "ActorDead" && m_target && m_target.name.CompareTo(ev.dataStr) == 0)
		{
			m_target = null;
		}
	}
	private ZombieAiController m_AIController;
	private GameObject m_target;
	private Vector3 m_height = new Vector3(0, -0.5f, 0);	
	private float m_attackTimer;
	private float m_canAttackTimer;	
	private bool m_attackFast;
	private bool m_crawling;
	private float m_runFastTimer;
	private float m_runFastPercent;

	private bool hasAttacked;
	private bool targetReached;
}
