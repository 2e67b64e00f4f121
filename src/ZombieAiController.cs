/*
 * Controls a networked zombie with Photon. The owning client runs NavMeshAgent movement, target
 * search, attack timing and turning. Remote copies only apply the position, rotation, name,
 * animation and HP streamed by OnPhotonSerializeView, and they interpolate toward it. Movement
 * calls (FollowTarget, MoveTo, RunTo, Stay) set shared state that Update and LateUpdate advance
 * each frame. Arrival, remote fire and global EventsManager events are turned into AIGenericEvents
 * for the Brain. LookForTarget hands chosen enemies to the Brain as ZombieGoalAttack goals.
 */
using UnityEngine;
using System.Collections.Generic;
using GalraTix;

public class ZombieAiController : Photon.MonoBehaviour {
	
    public enum AiDifficulty
    {
        EASY,
        NORMAL,
        HARD
    }
    public AiDifficulty difficulty = AiDifficulty.NORMAL;
    public float damage = 10;
    public float height = 2.3f;
    public int level = 1;
    public float maxSpeed = 8f;
    /// <summary>
    /// These multipliers scale maxSpeed for the agent. With the defaults, walking is 8 × 0.5 = 4
    /// and crawling 8 × 0.3 = 2.4 units per second, and the crawling speed wins even over running.
    /// </summary>
    public float walkPerc = 0.5f;
    public float crawlingPerc = 0.3f;
    public float rotationSpeed = 80f;
    /// <summary>
    /// Reach used by DoDamageToTarget, measured on the horizontal plane only.
    /// </summary>
    public float attackDist = 3f;

    public List<Material> materialList;
    public List<Material> materialListElite;
    public bool canCrawl = false;
    public bool crawling = false;
    public bool attackRunning = false;
    public bool canBeElite;
    public bool isElite;

    public string[] idleAnimations;
    public string[] walkAnimationName;
    public string[] runAnimationName;
    public string[] attackAnimations;
    public string[] dieAnimations;
    public string crawlAnimation;
    public string crawlIdleAnimation;
    public string crawlDieAnimation;
    public string crawlAttackAnimation;
    public bool customFeetPosition;
    public float customFeetPositionHeightOffset = -0.5f;
    [System.NonSerialized]
    public string currentAnimation = "Walk";
	[System.NonSerialized]
	public string animationState = string.Empty;
	
    /// <summary>
    /// Awake uses these lists: the remote lists are switched off on copies this client doesn't own,
    /// and the local lists on the owner.
    /// </summary>
    public List<GameObject> remoteObjectsToDeactivate;
    public List<MonoBehaviour> remoteScriptsToDeactivate;
    public List<GameObject> localObjectsToDeactivate;
    public List<MonoBehaviour> localScriptsToDeactivate;

    List<GameObject> selectedEnemies = new List<GameObject>();
    Brain brain;
    Animation animationComp;
    PlayerDamage playerDamageComp;

    string m_attackingAnimName = string.Empty;
    /// <summary>
    /// The latest transform received from the owner. On remote copies, Update snaps to it once and
    /// then lerps toward it.
    /// </summary>
    Vector3 correctPlayerPos = new Vector3(0, -100, 0);
    Quaternion correctPlayerRot = Quaternion.identity;
    string PlayerName = string.Empty;
    /// <summary>
    /// Stays 0 until the first packet, becomes 1 when it arrives, and becomes 2 once Update has
    /// snapped the transform. After that, remote copies only interpolate.
    /// </summary>
    int serializeUpdateOrder = 0;
    float syncedHp = 100f;

    [System.NonSerialized]
    public bool isDead = false;
    [System.NonSerialized]
    public bool isFrozen = false;

    bool isRunning = false;
    
    /// <summary>
    /// Set by FollowTarget; Update re-paths to it every 0.5 s.
    /// </summary>
    GameObject followTarget;
    float followTargetTimer;
    
    bool lookAt = false;
    Vector3 lookPos;
    float lookForTargetTimer = 0;
    GameObject m_attackTarget; 
    [System.NonSerialized]
    public bool m_attacking = false;
    float m_attackingTimer = 0f;

    /// <summary>
    /// One countdown serves both following and MoveTo/RunTo, so SetDestination is re-issued at most
    /// every 0.5 seconds.
    /// </summary>
    float repathTimer = 0f;
    Transform  m_target;
    Vector3 m_targetPos;
    bool m_canMove;
    UnityEngine.AI.NavMeshAgent m_navMeshAgentComp;

    // Use this for initialization
    void Awake ()
    {
        brain = GetComponent<Brain>();
        animationComp = GetComponent<Animation>();
        playerDamageComp = GetComponent<PlayerDamage>();
        m_navMeshAgentComp = GetComponent<UnityEngine.AI.NavMeshAgent>();

        // On remote copies the NavMeshAgent is disabled, so navigation doesn't fight the streamed
        // transform. The "Remote" tag also marks them apart from the owner.
        if (!photonView.isMine)
        {
            // Remote player, remove remote objects that are only seen by the local player
            for (int i = 0; i < remoteObjectsToDeactivate.Count; i++)
            {
                remoteObjectsToDeactivate[i].SetActive(false);
            }
            for (int i = 0; i < remoteScriptsToDeactivate.Count; i++)
            {
                Destroy(remoteScriptsToDeactivate[i]);
            }
            this.gameObject.tag = "Remote";
            m_navMeshAgentComp.enabled = false;
        }
        else
        {
            // Local player, remove objects that are seen only by remote players
            for (int i = 0; i < localObjectsToDeactivate.Count; i++)
            {
                localObjectsToDeactivate[i].SetActive(false);
            }
            for (int i = 0; i < localScriptsToDeactivate.Count; i++)
            {
                Destroy(localScriptsToDeactivate[i]);
            }
        }

        crawling = false;
        animationComp = GetComponent<Animation>();
        isDead = false;

        syncedHp = playerDamageComp.hp;
    }

    void Start()
    {
        // Registered here and unregistered in both OnDespawned and OnDestroy.
        EventsManager.Register(OnEvent);
        // Runs on remote copies too, which is why Stay checks whether the agent is enabled before
        // stopping it.
        Stay();
        syncedHp = playerDamageComp.hp;
        PlayerName = gameObject.name;

        RefreshMaterial();
    }

    void OnEnable()
    {
		
    }

    void OnDisable()
    {
		
    }

    void OnSpawned()
    {
		
    }

    void OnDespawned()
    {
        EventsManager.UnRegister(OnEvent);
    }

    void OnDestroy()
    {
        EventsManager.UnRegister(OnEvent);

    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write order must match the read order exactly: position, rotation, name, animation,
        // HP. Adding a field on one side only would shift every value read after it.
        if (stream.isWriting)
        {
            // send data
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
            stream.SendNext(gameObject.name);
            stream.SendNext(currentAnimation);
            // The owner sends currentHp, and a receiver applies it only when it differs from its
            // own hp.
            syncedHp = playerDamageComp.currentHp;
            stream.SendNext(syncedHp);
        }
        else
        {
            // receive data
            string oldName = PlayerName;

            correctPlayerPos = (Vector3)stream.ReceiveNext();
            correctPlayerRot = (Quaternion)stream.ReceiveNext();
            PlayerName = (string)stream.ReceiveNext();
            string anim = (string)stream.ReceiveNext();

            if(currentAnimation != anim)
            {
                PlayAnimation(anim);
            }

            syncedHp = (float)stream.ReceiveNext();
            if(playerDamageComp.hp != syncedHp)
            {
                playerDamageComp.ChangeHP(syncedHp);
            }

            // Marks the first packet so the next Update snaps rather than lerps.
            if (serializeUpdateOrder == 0)
            {
                serializeUpdateOrder = 1;
            }

            // The material is re-rolled only when a non-empty name changes, because
            // RefreshMaterial picks the elite set by name.
            if (!string.IsNullOrEmpty(PlayerName))
            {
                if (PlayerName != oldName)
                {
                    RefreshMaterial();
                }
            }
        }
    }

    void Update () 
    {
        if(isDead)
        {
            return;
        }

        if (isFrozen)
        {
            return;
        }

        // Remote copies stop here each frame: they never path, search or attack.
        if (!photonView.isMine)
        {
            if(serializeUpdateOrder == 1)
            {
                serializeUpdateOrder = 2;
                transform.position = correctPlayerPos;
                transform.rotation = correctPlayerRot;
            }
            else
            {
                // Update remote player (smooth this, this looks good, at the cost of some accuracy)
                transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 8);
                // At 60 fps the factor is about 8 × 0.0167 ≈ 0.13, so each frame closes roughly
                // 13% of the remaining gap.
                transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 8);
            }

            if (gameObject.name != PlayerName)
            {
                gameObject.name = PlayerName;
            }
            return;
        }

        // Following a moving transform: the destination is refreshed from its current position
        // every 0.5 s.
        if (m_target != null)
        {
            if (repathTimer > 0)
            {
                repathTimer -= Time.deltaTime;
            }
            else
            {
                repathTimer = 0.5f;

                m_navMeshAgentComp.SetDestination(m_target.transform.position);
            }
        }
        else
            if (m_canMove)
            {
                if (repathTimer > 0)
                {
                    repathTimer -= Time.deltaTime;
                }
                else
                {
                    repathTimer = 0.5f;

                    m_navMeshAgentComp.SetDestination(m_targetPos);
                }
            }
        // An invalid path halts movement without raising OnTargetReached, so goals waiting for
        // arrival get no event.
        if (m_canMove)
        {
            if (m_navMeshAgentComp.pathStatus == UnityEngine.AI.NavMeshPathStatus.PathInvalid)
            {
                m_canMove = false;
            }
            // Arrival needs a computed path with the remaining distance within the stopping
            // distance, and then either no path or zero velocity. The event is raised once because
            // m_canMove is cleared first.
            if (!m_navMeshAgentComp.pathPending && m_navMeshAgentComp.remainingDistance <= m_navMeshAgentComp.stoppingDistance)
            {
                if (!m_navMeshAgentComp.hasPath || m_navMeshAgentComp.velocity.sqrMagnitude == 0f)
                {
                    m_canMove = false;
                    OnTargetReached();
                }
            }
        }
    }

    void LateUpdate()
    {
        if (isDead)
        {
            return;
        }

        if (isFrozen)
        {
            return;
        }

        if(!photonView.isMine)
        {
            return;
        }

        // While attacking, UpdateAttacking does the turning. The idle look-at applies only when
        // neither attacking nor moving.
        if (m_attacking)
        {
            UpdateAttacking();
        }
        else
        {
            if (!m_canMove)
            {
                if (lookAt)
                {
                    UpdateLookAt(lookPos);
                }
            }
        }

        // With no target, LookForTarget searches. Once the Brain no longer has an ATTACK goal, the
        // target is dropped so the next search can start.
        if (m_attackTarget == null)
        {
            LookForTarget();
        }
        else
        {
            if(!brain.HasGoal(eGoalType.ATTACK))
            {
                m_attackTarget = null;
            }
        }
    }

    void LookForTarget()
    {
        // The search runs at most once per second; the frames in between only count down.
        if (lookForTargetTimer > 0)
        {
            lookForTargetTimer -= Time.deltaTime;
        }
        else
        {
            lookForTargetTimer = 1f;

            {
                List<GameObject> goList = null;

                selectedEnemies.Clear();

                // Online games read the mode from the room's custom properties, and offline games
                // from GameManager.
                string _gameMode = GlobalManager.Instance.OnlineGame
                    ? (string)PhotonNetwork.room.customProperties["GameMode"] : GameManager.gameMode;

                // Team deathmatch / Siege
                if (_gameMode == "TDM" || _gameMode == "DOOM")
                {
                    goList = FactionManager.GetObjectsFromFaction("Team A");
                    foreach (GameObject go in goList)
                    {
                        selectedEnemies.Add(go);
                    }
                    goList = FactionManager.GetObjectsFromFaction("Team B");
                    foreach (GameObject go in goList)
                    {
                        selectedEnemies.Add(go);
                    }
                }
                // PVE
                else
                {
                    goList = FactionManager.GetObjectsFromFaction("Player");
                    foreach (GameObject go in goList)
                    {
                        selectedEnemies.Add(go);
                    }
                }
            }

            // With no enemies found, m_attackTarget stays null and the search repeats a second
            // later.
            if (selectedEnemies.Count > 0)
            {
                // A random enemy within 110 units is preferred. If none is that close, any enemy
                // is chosen at random, whatever the distance.
                List<GameObject> visibleEnemies = new List<GameObject>();
                foreach(GameObject g in selectedEnemies)
                {
                    if(Vector3.Distance(transform.position, g.transform.position) < 110f)
                    {
                        visibleEnemies.Add(g);
                    }
                }

                if(visibleEnemies.Count > 0)
                {
                    int sel = UnityEngine.Random.Range(0, visibleEnemies.Count);
                    m_attackTarget = visibleEnemies[sel];
                    // The attack goal runs only if attackRunning is set and the zombie isn't
                    // crawling.
                    brain.SetGoal(new ZombieGoalAttack(this, m_attackTarget, attackRunning && !crawling));
                }
                else
                {
                    int sel = UnityEngine.Random.Range(0, selectedEnemies.Count);
                    m_attackTarget = selectedEnemies[sel];
                    brain.SetGoal(new ZombieGoalAttack(this, m_attackTarget, attackRunning && !crawling));
                }
            }
        }
    }

    /// <summary>
    /// m_attackingTimer counts down the time left in the attack. Each branch deals a hit in the
    /// single frame where the remaining time crosses its threshold, checked before this frame's
    /// decrement. For "Attack1" with a timer of 0.85 and deltaTime 0.1, 0.85 &gt; 0.8 and 0.75 ≤
    /// 0.8, so exactly one hit lands. Clip names not listed here deal no damage.
    /// </summary>
    void UpdateAttacking()
    {
        if (m_attackTarget == null)
        {
            m_attacking = false;
            return;
        }
        if (m_attackingAnimName == "Attack1")
        {
            float timeToHit = 0.8f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage);
            }
        }
        else if (m_attackingAnimName == "Attack2")
        {
            float timeToHit = 0.6f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                // Two-hit clips deal half damage at each threshold, so a full swing totals the
                // same damage as a one-hit clip.
                DoDamageToTarget(damage * 0.5f);
            }
            timeToHit = 1.25f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
        }
        else if (m_attackingAnimName == "crawl attack")
        {
            float timeToHit = 0.4f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage);
            }
        }
        else if (m_attackingAnimName == "Attack(1)")
        {
            float timeToHit = 0.13f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage);
            }
        }
        else if (m_attackingAnimName == "Attack(2)")
        {
            float timeToHit = 0.09f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
            timeToHit = 1.04f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
        }
        else if (m_attackingAnimName == "attack_01")
        {
            float timeToHit = 0.15f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
            timeToHit = 1.04f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
        }
        else if (m_attackingAnimName == "attack_02")
        {
            float timeToHit = 0.2f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
            timeToHit = 0.9f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
        }
        else if (m_attackingAnimName == "attack_04")
        {
            float timeToHit = 0.1f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
            timeToHit = 1.2f;
            if (m_attackingTimer > timeToHit && m_attackingTimer - Time.deltaTime <= timeToHit)
            {
                DoDamageToTarget(damage * 0.5f);
            }
        }
        m_attackingTimer -= Time.deltaTime;
        // The attack ends once the timer runs out. LateUpdate then goes back to idle look-at
        // handling, and the Brain's goal decides what comes next.
        if (m_attackingTimer <= 0)
        {
            m_attacking = false;
            return;
        }

        Vector3 pos = m_attackTarget.transform.position;

        UpdateLookAt(pos);
    }

    /// <summary>
    /// Turns only around the vertical axis, limited to rotationSpeed degrees per second. The yaw
    /// from the forward direction to the flattened direction is treated as a signed angle.
    /// </summary>
    void UpdateLookAt(Vector3 pos)
    {
        Vector3 diff = pos - transform.position;

        Vector3 diffFlat = diff;
        diffFlat.y = 0;
        diffFlat.Normalize();

        Vector3 diffLocal = transform.InverseTransformDirection(diff);
        Vector3 diffLocalFlat = diffLocal;
        diffLocalFlat.x = 0;
        diffLocalFlat.Normalize();

        Quaternion quat = Quaternion.FromToRotation(transform.forward, diffFlat);
        float yAngle = UtilsMath.NormalizeAngle(quat.eulerAngles.y);

        // At 80°/s and deltaTime 0.02 the step is 1.6°. A remaining yaw of 1° is turned in full
        // instead, so the zombie doesn't overshoot.
        float angleDelta = rotationSpeed * Time.deltaTime * Mathf.Sign(yAngle);

        if (Mathf.Abs(angleDelta) < Mathf.Abs(yAngle))
        {
            transform.Rotate(0, angleDelta, 0);
        }
        else
        {
            transform.Rotate(0, yAngle, 0);
        }
    }

    /// <summary>
    /// Starts chasing a transform that Update re-paths to every 0.5 s. Crawling forces walking
    /// speed rules and the crawl clip.
    /// </summary>
    public void FollowTarget(GameObject _target, bool running = true)
    {
        isRunning = (running && !crawling);
		animationState = isRunning ? "run" : "walk";
        lookAt = false;

        m_canMove = true;
        // Each movement call clears isStopped and sets a first destination straight away; later
        // updates come from Update.
        m_navMeshAgentComp.isStopped = !m_canMove;
        m_target = _target.transform;
        repathTimer = 0.5f;

        if (crawling)
        {
            PlayAnimation(crawlAnimation);
        }
        else
        {
            PlayAnimation(isRunning ? runAnimationName[Random.Range(0, runAnimationName.Length)] : walkAnimationName[Random.Range(0, walkAnimationName.Length)]);
        }

        m_navMeshAgentComp.SetDestination(m_target.transform.position);
        m_navMeshAgentComp.Resume();
        m_navMeshAgentComp.speed = crawling ? maxSpeed * crawlingPerc : isRunning ? maxSpeed : maxSpeed * walkPerc;
        // Running turns at 400 degrees per second, and walking or crawling at 200.
        m_navMeshAgentComp.angularSpeed = isRunning ? 400f : 200f;
    }

    /// <summary>
    /// Walks to a fixed point. Clearing m_target makes Update re-path to m_targetPos when the timer
    /// runs out.
    /// </summary>
    public void MoveTo(Vector3 pos)
    {
        animationState = "walk";
        lookAt = false;

        m_canMove = true;
        m_navMeshAgentComp.isStopped = !m_canMove;
        m_target = null;
        isRunning = false;

        if (crawling)
        {
            PlayAnimation(crawlAnimation);
        }
        else
        {
            PlayAnimation(walkAnimationName[Random.Range(0, walkAnimationName.Length)]);
        }

        m_navMeshAgentComp.SetDestination(pos);
        m_navMeshAgentComp.Resume();
        m_navMeshAgentComp.speed = crawling ? maxSpeed * crawlingPerc : isRunning ? maxSpeed : maxSpeed * walkPerc;
        m_navMeshAgentComp.angularSpeed = isRunning ? 400f : 200f;
    }

    /// <summary>
    /// Always plays a run clip. If crawling is set, the speed is still the crawl speed.
    /// </summary>
    public void RunTo(Vector3 pos)
    {
        animationState = "run";
        lookAt = false;

        m_canMove = true;
        m_navMeshAgentComp.isStopped = !m_canMove;
        m_target = null;
        isRunning = true;

        PlayAnimation(runAnimationName[Random.Range(0, runAnimationName.Length)]);

        m_navMeshAgentComp.SetDestination(pos);
        m_navMeshAgentComp.Resume();
        m_navMeshAgentComp.speed = crawling ? maxSpeed * crawlingPerc : isRunning ? maxSpeed : maxSpeed * walkPerc;
        m_navMeshAgentComp.angularSpeed = isRunning ? 400f : 200f;
    }

    /// <summary>
    /// The height difference is discarded. With attackDist 3, a target 2 units away horizontally
    /// and 5 units higher is still hit.
    /// </summary>
    void DoDamageToTarget(float dmg)
    {
        Vector3 distance = m_attackTarget.transform.position - transform.position;
        distance.y = 0;
        float dis = distance.magnitude;
        if (dis < attackDist)
        {
            PlayerDamage playerDmg = m_attackTarget.GetComponent<PlayerDamage>();

            if (playerDmg != null)
            {
                playerDmg.TotalDamage(dmg, transform.name, "ZombieAttack", string.Empty, m_attackTarget.transform.position);
            }
        }
    }

    /// <summary>
    /// Takes effect only in LateUpdate while standing and not attacking. Every movement call and
    /// Stay clear it.
    /// </summary>
    public void SetLookAt(Vector3 pos)
    {
        lookPos = pos;
        lookAt = true;
    }

    public void CancelLookAt()
    {
        lookAt = false;
    }

    /// <summary>
    /// True from a movement call until arrival, an invalid path, or Stay, Freeze or Die.
    /// </summary>
    public bool IsMoving()
    {
        return m_canMove;
    }

    public void Stay()
    {
		animationState = "idle";
        lookAt = false;

        m_canMove = false;
        if (m_navMeshAgentComp.enabled)
        {
            m_navMeshAgentComp.isStopped = !m_canMove;
        }
        m_target = null;

        if (crawling)
        {
            PlayAnimation(crawlIdleAnimation);
        }
        else
        {
            PlayAnimation(idleAnimations[Random.Range(0, idleAnimations.Length)]);
        }
    }

    /// <summary>
    /// Does nothing without a target. The timer defaults to 1 second and is replaced by the length
    /// of the enabled animation state whose name matches, minus 0.33.
    /// </summary>
    public void AttackTarget()
    {
        if (m_attackTarget)
        {
			animationState = "attack";
            m_attacking = true;

            if (crawling)
            {
                m_attackingAnimName = crawlAttackAnimation;
            }
            else
            {
                m_attackingAnimName = attackAnimations[Random.Range(0, attackAnimations.Length)];
            }
            PlayAnimation(m_attackingAnimName);

            m_attackingTimer = 1f;
            foreach (AnimationState a in animationComp)
            {
                if (a.enabled && a.name == m_attackingAnimName)
                {
                    // A 2.0 second clip gives 1.67 seconds of attack, so the thresholds in
                    // UpdateAttacking are measured back from this shortened end.
                    m_attackingTimer = a.length - 0.33f;
                }
            }
        }
    }

    /// <summary>
    /// Clears the Brain's goals and stops the agent. isFrozen then makes Update and LateUpdate
    /// return at once, with no way back shown here.
    /// </summary>
    public void Freeze()
    {
        brain.ClearGoals();
        lookAt = false;
        m_canMove = false;
        if (m_navMeshAgentComp.enabled)
        {
            m_navMeshAgentComp.isStopped = !m_canMove;
        }
        m_target = null;
        isFrozen = true;
    }

    /// <summary>
    /// Besides stopping like Freeze, this sets isDead, which also makes OnEvent ignore all later
    /// global events. FactionComp is told of the death if one is attached.
    /// </summary>
    public void Die()
    {
        brain.ClearGoals();
        lookAt = false;
        m_canMove = false;
        if (m_navMeshAgentComp.enabled)
        {
            m_navMeshAgentComp.isStopped = !m_canMove;
        }
        m_target = null;

        if (crawling)
        {
            PlayAnimation(crawlDieAnimation);
        }
        else
        {
            PlayAnimation(dieAnimations[Random.Range(0, dieAnimations.Length)]);
        }
        isDead = true;
		animationState = "die";

        FactionComp fc = GetComponent<FactionComp>();
        if(fc != null)
        {
            fc.OnDeath();
        }
    }

    /// <summary>
    /// Every clip change goes through here so currentAnimation matches what the owner streams.
    /// </summary>
    void PlayAnimation(string animation)
    {
        currentAnimation = animation;
        animationComp.CrossFade(animation);
    }

    /// <summary>
    /// The elite list is used only when the name is exactly "Elite Zombie" and both lists are
    /// non-empty. Each client picks its own random material.
    /// </summary>
    void RefreshMaterial()
    {
        bool isEliteZ = PlayerName == "Elite Zombie";
        Renderer rend = gameObject.GetComponentInChildren<Renderer>();
        if (rend != null)
        {
            if (materialList.Count > 0)
            {
                if (isEliteZ && materialListElite.Count > 0)
                {
                    rend.material = materialListElite[Random.Range(0, materialListElite.Count)];
                }
                else
                {
                    rend.material = materialList[Random.Range(0, materialList.Count)];
                }
            }
        }
    }

    /// <summary>
    /// Lets the active goal react to arrival, for instance by starting an attack or a wait.
    /// </summary>
    public void OnTargetReached()
    {
        brain.OnEvent(new AIGenericEvent("OnTargetReached"));
    }

    /// <summary>
    /// Passes the firing position to the Brain in the event's dataVector.
    /// </summary>
    public void OnFireRemote(Vector3 pos)
    {
        AIGenericEvent ev = new AIGenericEvent("OnFireRemote");
        ev.dataVector = pos;
        brain.OnEvent(ev);
    }

    /// <summary>
    /// True only if both the horizontal yaw and the pitch in the local frame toward the object are
    /// within lookAngle degrees. With the default of 10, an object 15° to the side fails at the yaw
    /// test.
    /// </summary>
    public bool IsLookingAtObj(GameObject obj, float lookAngle = 10f)
    {
        Vector3 diff = obj.transform.position - transform.position;

        // Make sure the bot is looking at the player (otherwise ignore)
        Vector3 diffFlat = diff;
        diffFlat.y = 0;
        diffFlat.Normalize();

        Quaternion quat = Quaternion.FromToRotation(transform.forward, diffFlat);
        float yAngle = UtilsMath.NormalizeAngle(quat.eulerAngles.y);

        // Yaw (horizontal)
        if (Mathf.Abs(yAngle) < lookAngle)
        {
            Vector3 diffLocal = transform.InverseTransformDirection(diff);

            Vector3 diffLocalFlat = diffLocal;
            diffLocalFlat.x = 0;
            diffLocalFlat.Normalize();

            Quaternion quatL = Quaternion.FromToRotation(Vector3.forward, diffLocalFlat);
            Vector3 angleLocal = quatL.eulerAngles;
            float pitch = UtilsMath.NormalizeAngle(angleLocal.x);

            // Pitch
            if (Mathf.Abs(pitch) < lookAngle)
            {
                return true;
            }
        }
        return false;
    }


    public bool TestRayToObject(GameObject obj)
    {
        return false;
    }

    /// <summary>
    /// With the default offset, the feet are 0.5 units below the transform's position.
    /// </summary>
    public Vector3 GetFeetPosition()
    {
        if (customFeetPosition)
        {
            return transform.position + Vector3.up * customFeetPositionHeightOffset;
        }
        return transform.position;
    }

    /// <summary>
    /// Handles global game events once this zombie has registered in Start.
    /// </summary>
    private void OnEvent(EventsManager sender, GameEventArgs _event)
    {
        if(isDead)
        {
            return;
        }

        switch(_event.nType)
        {
            case eEventType.PLAYER_DEAD:
            {
                AIGenericEvent ev = new AIGenericEvent("ActorDead");
                ev.dataStr = _event.strParam1;
                brain.OnEvent(ev);

                // Every zombie forwards the death to its Brain as "ActorDead", but only the one
                // whose object died runs Die.
                if (_event.obj1 == gameObject)
                {
                    Die();
                }
            }
                break;

            case eEventType.GAME_END:
            {
                Freeze();
            }
                break;

            case eEventType.PLAYER_SPAWNED:
            {
                // Only the master client retargets. If a newly spawned object is closer than the
                // current target, it takes over with probability 50/100, since Random.Range(0,
                // 100) yields 0 to 99.
                if(PhotonNetwork.isMasterClient)
                {
                    GameObject go = _event.obj1;

                    if(m_attackTarget != null && go != null)
                    { 
                        float dist1 = Vector3.Distance(transform.position, m_attackTarget.transform.position);
                        float dist2 = Vector3.Distance(transform.position, go.transform.position);

                        if(dist2 < dist1)
                        {
                            if (Random.Range(0, 100) < 50)
                            {
                                m_attackTarget = go;
                                brain.SetGoal(new ZombieGoalAttack(this, m_attackTarget, attackRunning && !crawling));
                            }
                        }
                    }
                }
            }
                break;
        }
    }
}
