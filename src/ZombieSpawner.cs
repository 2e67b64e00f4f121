/*
 * Spawns zombies in waves, driven only from the Photon master client. Awake collects spawn points
 * from the children of a root transform, and Start registers for game events that OnDestroy
 * unregisters. Update starts the first wave once SpawnEnable is set and a local player exists. It
 * then spawns one zombie per frame within the wave's total and alive limits and moves to the next
 * wave when all are spawned and they are dead or 180 seconds have passed. SpawnZombie picks a
 * spawn point near a target player and a prefab, then sets crawler, runner and elite flags and
 * stats from the wave level. PLAYER_DEAD events take zombies out of the alive list, and a
 * coroutine destroys them 5 seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class ZombieSpawner : MonoBehaviour
{
	void Awake()
	{		
		spawnPoints = new List<GameObject> ();
		// Without a root, the spawner's own children are the spawn points.
		if (!spawnPointsRoot)		spawnPointsRoot = transform;
		for (int i = 0; i < spawnPointsRoot.childCount; i++)
		{
			spawnPoints.Add(spawnPointsRoot.GetChild(i).gameObject);
		}
		spawnPointsHistoryList = new List<int>();
		zombiesSpawnedAlive = new List<GameObject>();		
		LoadLevelConfig();
	}
	void LoadLevelConfig()
	{
		GameplayLevelConfig config = null;		
		if (config != null)
		{
			char[] delimiterChars = { ' ' };
			string key = SpawnerName + ":";
			string spawnerParams = config.GetParam(key);
			if (spawnerParams.Length == 0)
			{
				Debug.Log ("Spawner doesnt have config " + SpawnerName);
				return;
			}
			string token = "waves ";
		    // The text after "waves " is parsed as the wave count, for example "waves 3" gives 3.
		    // int.Parse throws if that text is not a number.
		    int wavesCount = spawnerParams.Length > (token.Length - 1) ? int.Parse(spawnerParams.Substring(token.Length)) : 0;
			zombieWaves = new List<ZombieWave>();
			for (int w = 0; w < wavesCount; ++w)
			{
				ZombieWave wave = new ZombieWave();
				string wavekey = SpawnerName + "_WAVE_" + (w + 1) +  ":";
				string inner = config.GetParam(wavekey);
				string[] words = inner.Split(delimiterChars);					
				// Each wave line is read as name and value pairs, for example "count 12 alive 4"
				// sets spawnCount 12 and aliveCount 4. A name with no value after it gets 0, and
				// unknown names are ignored.
				for (int n = 0;  n < words.Length; n += 2)
				{
					int valInt = n + 1 < words.Length ? int.Parse(words[n + 1]) : 0;
					if (words[n].CompareTo("count") == 0)
					{
						wave.spawnCount = valInt;
					}
					else if (words[n].CompareTo("alive") == 0)
					{
						wave.aliveCount = valInt;
					}
					else if (words[n].CompareTo("crawlers") == 0)
					{
						wave.crawlers = valInt;
					}
					else if (words[n].CompareTo("runners") == 0)
					{
						wave.runners = valInt;
					}
					else if (words[n].CompareTo("level") == 0)
					{
						wave.zombieLevel = valInt;
					}
					else if (words[n].CompareTo("delay") == 0)
					{
						wave.waveDelay = valInt;
					}
					else if (words[n].CompareTo("damage_start") == 0)
					{
						wave.damageStart = valInt;
					}
					else if (words[n].CompareTo("hp_start") == 0)
					{
						wave.hpStart = valInt;
					}										
				}
				zombieWaves.Add(wave);
			}				
		}		
	}
	
	void Start ()
	{		
		EventsManager.Register(OnEvent);		
	}
	
	void OnDestroy()
	{
		EventsManager.UnRegister(OnEvent);		
	}
	void StartNextWave()
	{
		// On the first call with a room, the wave index comes from the room's CurrentWave property
		// and negative values are raised to 0. Without a room, the index goes from -1 to 0 through
		// the increment below.
		if (currentWave < 0 && PhotonNetwork.room != null)
		{
			currentWave = PhotonNetwork.room.customProperties["CurrentWave"] == null ? 0 : (int)PhotonNetwork.room.customProperties["CurrentWave"];
			if (currentWave < 0)
				currentWave = 0;	
		}
		else
		{
			currentWave ++;
		}
		waveTimer = 0;
		spawnCount = 0;
		spawnCrawlers = 0;
		spawnRunners = 0;
		spawnElites = 0;
		// The waves end after the last configured wave or, offline, at index 8 (the ninth wave).
		// Setting maxSpawnCount to 0 stops any further spawning.
		if (currentWave >= zombieWaves.Count || (PhotonNetwork.offlineMode && currentWave >= 8))
		{
			SpawnFinished = true;
			maxSpawnCount = 0;
		}
		else
		{			
			maxSpawnCount = zombieWaves[currentWave].spawnCount;
			maxAliveCount = zombieWaves[currentWave].aliveCount;
			maxCrawlers = zombieWaves[currentWave].crawlers;
			maxRunners = zombieWaves[currentWave].runners;
			maxElites = zombieWaves[currentWave].elites;
			spawnDelay = zombieWaves[currentWave].waveDelay;
			zombieLevel = zombieWaves[currentWave].zombieLevel;
			zombieHpStart = zombieWaves[currentWave].hpStart;
			zombieDamageStart = zombieWaves[currentWave].damageStart;
			// Online, the wave index is written to the room properties. Offline, the label is
			// one-based, so index 0 shows "Wave 1".
			if (GlobalManager.Instance.OnlineGame)
			{
				if (PhotonNetwork.room != null)
				{
					ExitGames.Client.Photon.Hashtable wavesProps =
					new ExitGames.Client.Photon.Hashtable() { { "CurrentWave", currentWave } };
					PhotonNetwork.room.SetCustomProperties(wavesProps, null, false);
				}			
			}
			else
			{			
				NGUIGameMenu.Instance.SetWaveLabelText("Wave " + (currentWave+1));						
			}
			// With no room the mode is "TDM". "DM" replaces the wave values with fixed ones:
			// effectively unlimited spawns, at most 3 alive, and a 10 second delay before the
			// first spawn. "DOOM" adds 10 levels and removes runners.
			string gameMode = PhotonNetwork.room != null ? (string)PhotonNetwork.room.customProperties["GameMode"] : "TDM";
			if (gameMode == "DM")
			{
				maxSpawnCount = 99999; 
				maxAliveCount = 3;				
				maxCrawlers = 1;				
				maxRunners = 1;
				maxElites = 0;
				spawnDelay = 10;
				zombieLevel = 4;
				zombieHpStart = 50;
				zombieDamageStart = 15;
			}
			else if (gameMode == "DOOM")
			{
				zombieLevel += 10;
				maxRunners = 0;
			}
		}
	}

	void Update () 
	{
		// Only the master client spawns. Online, other clients receive the zombies through
		// PhotonNetwork.Instantiate.
		if (!PhotonNetwork.isMasterClient)
			return;
		if (zombiesSpawnedAlive.Count > 0 && GlobalManager.Instance.MyPlayerInstance != null)
		{
		}
		if (!SpawnEnable || GlobalManager.Instance.MyPlayerInstance == null)		
			return;
		if (currentWave < 0)
		{
			StartNextWave();
		}		
		waveTimer += Time.deltaTime;
		if (spawnDelay > 0)		spawnDelay -= Time.deltaTime;		
		// At most one zombie is spawned per frame, and only after the delay has run out and while
		// both the total and alive limits allow it.
		if (spawnDelay <= 0 && spawnCount < maxSpawnCount && zombiesSpawnedAlive.Count < maxAliveCount)
		{
			SpawnZombie();
		}
		if (spawnCount == maxSpawnCount)
		{
			// Zombies still alive after the 180 second timeout stay in the alive list and count
			// against the next wave's alive limit.
			if (zombiesSpawnedAlive.Count == 0 || waveTimer > 180 /* 3 minutes is max wave timeout */)
			{
				if (currentWave < zombieWaves.Count)
				{
					StartNextWave();
				}
			}
		}
	}
	void SpawnZombie()
	{
		bool foundGoodSpawnPoint;
		// The found flag is ignored here, so the random index that is returned as a fallback is
		// used as it is.
		int spawnPointIdx = GetBestSpawnPointIdx(out foundGoodSpawnPoint);
		GameObject selectedSpawnPoint = spawnPoints[spawnPointIdx];
		SpawnObject so = null;
		if (currentWave >= 0 && currentWave < zombieWaves.Count)
		{
			ZombieWave wave = zombieWaves[currentWave];
			// A random entry whose count is still above zero is picked. Then a random id from its
			// comma-separated list is used, so "0,2" gives objects[0] or objects[2]. The entry's
			// count is then lowered, and this changes the wave's stored entry itself.
			if (wave.objects != null && wave.objects.Count > 0)
			{
				List<ObjectIdxCount> smallList = new List<ObjectIdxCount>();
				foreach (ObjectIdxCount obj in wave.objects)
				{
					if (obj.count > 0)
						smallList.Add(obj);
				}
				if (smallList.Count > 0)
				{
					ObjectIdxCount selectedO = smallList[Random.Range(0, smallList.Count)];
					if (selectedO.objectId.Length > 0)
					{
						string[] words = selectedO.objectId.Split(new char [] { ',' });
						if (words.Length > 0)
						{
							string key = words[Random.Range(0, words.Length)];
							int objIdx = -1;
							if (int.TryParse(key, out objIdx) && objIdx >= 0)
							{
								so = objects[objIdx];
								selectedO.count --;
							}
						}
					}									
				}
			}
		}
		// With no wave entries left, a prefab is picked uniformly from objects.
		if (so == null)
		{
			int valsCount = objects.Length;
			so = objects[Random.Range(0, valsCount)];
		}
		// Online spawning goes through Photon by prefab name, so every client creates the zombie.
		// Offline it is a local Instantiate.
		Transform spawnedTransform = GlobalManager.Instance.OnlineGame ? 
			PhotonNetwork.Instantiate(so.prefab.name, selectedSpawnPoint.transform.position, selectedSpawnPoint.transform.rotation, 0).transform :
			((GameObject)Instantiate(so.prefab, selectedSpawnPoint.transform.position, selectedSpawnPoint.transform.rotation)).transform;
		spawnedTransform.rotation = selectedSpawnPoint.transform.rotation;
		// The spawn point's scale marks out an area. For example, a local scale x of 4 places the
		// zombie up to 4 units along the point's forward direction, and scale z does the same
		// along its right direction.
		spawnedTransform.position = selectedSpawnPoint.transform.position + selectedSpawnPoint.transform.forward*Random.Range(0, selectedSpawnPoint.transform.localScale.x) +
			selectedSpawnPoint.transform.right*Random.Range(0, selectedSpawnPoint.transform.localScale.z) ;
		spawnedTransform.parent = null;
		float rndScale = Random.Range(zombieScaleRangeStart, zombieScaleRangeEnd);
		spawnedTransform.localScale = spawnedTransform.localScale * rndScale;
		spawnedTransform.tag = "Zombie";		
		if (so.prefab.name.Contains("Zombie"))
			spawnedTransform.name = "Zombie";		  

		ZombieAiController zaic = spawnedTransform.GetComponent<ZombieAiController>();
		if ((spawnCrawlers < maxCrawlers) && zaic.canCrawl)
		{
			// The chance rises with progress through the wave: with 3 of 10 spawned, lerp is 30,
			// so a roll of 0 to 99 below 30 makes a crawler. When spawnCount is 0 the chance is 0.
			// The equality test forces a crawler when the remaining quota equals the remaining
			// spawns, for example 2 crawlers still needed with 2 spawns left.
			int lerp = Mathf.CeilToInt(100.0f * spawnCount / maxSpawnCount);
			if (Random.Range(0, 100) < lerp || maxCrawlers - spawnCrawlers == maxSpawnCount - spawnCount)
			{
				zaic.crawling = true;
				spawnCrawlers ++;
				zaic.height = 1.5f;
			}
		}
		// Runners and elites follow the same rule, but never on a crawler or on a prefab that
		// already has attackRunning set.
		if (!zaic.crawling && (spawnRunners < maxRunners) && !zaic.attackRunning)
		{
			int lerp = Mathf.CeilToInt(100.0f * spawnCount / maxSpawnCount);
			if (Random.Range(0, 100) < lerp || maxRunners - spawnRunners == maxSpawnCount - spawnCount)
			{
				zaic.attackRunning = true;
				spawnRunners ++;				
			}
		}
		if (!zaic.crawling && (spawnElites < maxElites) && !zaic.attackRunning && zaic.canBeElite)
		{
			int lerp = Mathf.CeilToInt(100.0f * spawnCount / maxSpawnCount);
			if (Random.Range(0, 100) < lerp || maxElites - spawnElites == maxSpawnCount - spawnCount)
			{
				zaic.isElite = true;
				spawnElites ++;				
			}
		}

		// Damage is damageStart + 5 × level, capped at 200. For example, 5 + 5 × 3 = 20. Hit
		// points are hpStart + 5 × level, so 20 + 5 × 3 = 35.
		zaic.damage = zombieDamageStart + 5*zombieLevel;
		if (zaic.damage > 200)
			zaic.damage = 200;
		PlayerDamage pdam = spawnedTransform.GetComponent<PlayerDamage>();
		pdam.hp = zombieHpStart + 5*zombieLevel;

		pdam.currentHp = pdam.hp;
		// The prefab speed is scaled by a random 0.95 to 1.05 and then by 1 + 0.02 × level, capped
		// at 1.5 from level 25. For example, speed 4 at level 10 becomes 3.8 to 4.2, times 1.2,
		// giving 4.56 to 5.04.
		zaic.maxSpeed = (zaic.maxSpeed * 0.95f + Random.Range(0, 0.1f*zaic.maxSpeed))* Mathf.Clamp(1+0.02f*zombieLevel, 1, 1.5f);
		zaic.level = zombieLevel;

		if (zaic.isElite)
		{
			spawnedTransform.name = "Elite Zombie";
			spawnedTransform.localScale = spawnedTransform.localScale * 1.15f;
			zaic.height = 2.5f;
			zaic.damage *= 2;			
			// Elite hit points are four times the base, capped at 500. For example, 35 becomes
			// 140, while 200 becomes 500. Elite damage is doubled after the 200 cap, so it can
			// reach 400.
			pdam.hp = Mathf.Clamp(pdam.hp*4, pdam.hp, 500);
			pdam.currentHp = pdam.hp;
		}

		// Offline play lowers hit points and damage to 30 percent, applied after the elite bonus.
		if (PhotonNetwork.offlineMode)
		{
			pdam.hp *= 0.3f;
			pdam.currentHp = pdam.hp;
			zaic.damage *= 0.3f;
		}
		zombiesSpawnedAlive.Add(spawnedTransform.gameObject);		
		spawnCount ++;
		spawnPointsHistoryList.Add(spawnPointIdx);
		// Once 5 points (the default) have been used, the history is cleared and a 1.5 second
		// pause is added. Spawns therefore come in bursts of up to 5 on consecutive frames.
		if (spawnPointsHistoryList.Count >= maxSpawnPointsHistory)
		{
			spawnPointsHistoryList.Clear();
			spawnDelay = 1.5f;
		}
	}
	/// <summary>
	/// Returns a random index unless a better point is found, and sets foundGoodSpawnPoint only in
	/// that case. Without an explicit target, players are taken in turn from the Photon player list
	/// and looked up as scene objects by name, falling back to the local player.
	/// </summary>
	int GetBestSpawnPointIdx(out bool foundGoodSpawnPoint, GameObject _toPlayer = null)
	{	
		foundGoodSpawnPoint = false;
		int idx = UnityEngine.Random.Range(0, spawnPoints.Count);		
		GameObject toPlayer = _toPlayer;
		if (toPlayer == null)
		{
			if (PhotonNetwork.playerList != null && PhotonNetwork.playerList.Length > 0)
			{
				
				if (spawnToPlayerIdx < 0 || spawnToPlayerIdx >= PhotonNetwork.playerList.Length)
					spawnToPlayerIdx = 0;
				string toPlayerName = PhotonNetwork.playerList[spawnToPlayerIdx].name;
				toPlayer = GameObject.Find(toPlayerName);
				spawnToPlayerIdx ++;
				spawnToPlayerIdx %= PhotonNetwork.playerList.Length;
			}
			if (toPlayer == null)
			{
				toPlayer = GlobalManager.Instance.MyPlayerInstance;
			}
		}
		if (toPlayer != null)
		{
			//For random spawn
			if (RandomSpawnPoint)
			{
				spawnPointsRandomCache.Clear();
				for (int i = 0; i < spawnPoints.Count; i ++)
				{
					bool ok = true;
					foreach (int val in spawnPointsHistoryList)
					{
						if (i == val)
						{
							ok = false;
							break;
						}
					}
					if (ok)
					{
						spawnPointsRandomCache.Add(i);
					}
				}
				if (spawnPointsRandomCache.Count > 0)
				{
					foundGoodSpawnPoint = true;
					idx = spawnPointsRandomCache[Random.Range(0, spawnPointsRandomCache.Count)];
					return idx;
				}
			}
			Vector3 posPlayer = toPlayer.transform.position;
            int spawnPointIdxOpt = -1;
            float distOpt = 0;
			
            // The first pass also needs the point to lie within SpawnInFrontOfTargetAngle of the
            // player's horizontal facing, when that option is on. The second pass drops the angle
            // test. Each pass takes the nearest point that is not in the history and lies between
            // minDistToTarget and maxDistToTarget, by default 70 to 200 units, comparing squared
            // distances.
            for (int j = 0; j < 2; j++)
            {
                for (int i = 0; i < spawnPoints.Count; i++)
                {
                    bool ok = true;
                    foreach (int val in spawnPointsHistoryList)
                    {
                        if (i == val)
                        {
                            ok = false;
                            break;
                        }
                    }
                    if (ok && SpawnInFrontOfTarget && j == 0)
                    {
                        Vector3 playerForward = toPlayer.transform.forward;
                        playerForward.y = 0.0f;
                        Vector3 playerSpawnPointDir = spawnPoints[i].transform.position - posPlayer;
                        playerSpawnPointDir.y = 0.0f;
                        float angle = Vector3.Angle(playerForward, playerSpawnPointDir);
                        if (angle > SpawnInFrontOfTargetAngle)
                        {
                            ok = false;
                        }
                    }
                    if (ok)
                    {
                        Vector3 diff = spawnPoints[i].transform.position - posPlayer;
                        float dist = diff.sqrMagnitude;
                        if (dist > (minDistToTarget * minDistToTarget) && dist < (maxDistToTarget * maxDistToTarget))
                        {
                            if (spawnPointIdxOpt == -1 || dist < distOpt)
                            {
                                spawnPointIdxOpt = i;
                                distOpt = dist;
                            }
                        }
                    }
                }
                if (spawnPointIdxOpt >= 0)
                {
                    foundGoodSpawnPoint = true;
                    idx = spawnPointIdxOpt;
                    break;
                }
            }
		}
		return idx;
	}
	void CheckAliveZombies()
	{
		// Moves any alive zombie that is farther than maxDistToTarget from the local player to a
		// newly chosen point. It needs MyPlayerInstance to be set.
		Vector3 posPlayer = GlobalManager.Instance.MyPlayerInstance.transform.position;
		float distOpt = maxDistToTarget * maxDistToTarget;
		for (int i = 0; i < zombiesSpawnedAlive.Count; i ++)
		{
			GameObject zombieGo = zombiesSpawnedAlive[i];
			Vector3 diff = posPlayer- zombieGo.transform.position;
			if (diff.sqrMagnitude > distOpt)
			{
				TeleportZombie(zombieGo);
			}
		}
	}
	void TeleportZombie(GameObject zombie)
	{		
		bool foundGoodSpawnPoint;
		int spawnPointIdx = GetBestSpawnPointIdx(out foundGoodSpawnPoint);
		// Without a good point the zombie stays where it is.
		if (foundGoodSpawnPoint)
		{
			GameObject selectedSpawnPoint = spawnPoints[spawnPointIdx];
			zombie.transform.position = selectedSpawnPoint.transform.position;
			spawnPointsHistoryList.Add(spawnPointIdx);
		}
	}
	IEnumerator OnZombieDead(Transform zombie)
	{		
		// Colliders are turned off at once so the body stops being hit. After 5 seconds it is put
		// under the spawner and destroyed through Photon online or locally offline, if it still
		// exists.
		Collider[] colliders = zombie.GetComponentsInChildren<Collider>();
		foreach (Collider col in colliders)
			col.enabled = false;		
		yield return new WaitForSeconds(5.0f);
		if (zombie)
		{
			zombie.parent = transform;
			if (GlobalManager.Instance.OnlineGame)
			{
				PhotonNetwork.Destroy(zombie.gameObject);
			}
			else
			{
				Destroy(zombie.gameObject);
			}			
		}
	}
	public int GetZombiesAliveCount()
	{
		return zombiesSpawnedAlive.Count;
	}
	void OnEvent(EventsManager sender, GameEventArgs _event)
    {
        switch (_event.nType)
        {
			case eEventType.PLAYER_DEAD:
				GameObject go = _event.obj1;				
				// Only zombies from this spawner's alive list are handled. Removing one frees an
				// alive slot straight away, before the delayed destroy.
				if (go && go.tag == "Zombie")
				{
					bool found = false;
					foreach (GameObject elem in zombiesSpawnedAlive)
					{
						if (elem == go)
						{
							found = true;
							break;
						}
					}
					if (found)
					{
						StartCoroutine(OnZombieDead(go.transform));
						zombiesSpawnedAlive.Remove(go);
					}
				}
				break;
			case eEventType.GAME_END:
				// Stops spawning but leaves zombies that are already alive in place.
				SpawnEnable = false;				
				break;
		}
	}
	//Spawner data
	public bool SpawnEnable = false;
	public bool RandomSpawnPoint = false;
	public bool SpawnInFrontOfTarget = false;
	public string SpawnerName = "ZOMBIE_SPAWNER_1";
	public float SpawnInFrontOfTargetAngle = 60;	
	public bool SpawnFinished = false;
	public Transform spawnPointsRoot;
	[Serializable]
	public class SpawnObject
	{		
		public GameObject prefab;
		public int materialListId = 0;
	}	
	public SpawnObject[] objects;
	[Serializable]
	public class MaterialClassList
	{
		public List<Material> list;
	}
	public List< MaterialClassList > materials;
	[Serializable]
	public class ObjectIdxCount
	{
		/// <summary>
		/// objectId is a comma-separated list of indexes into objects. An entry is skipped while
		/// its count is zero or below, which includes the default -1.
		/// </summary>
		public string objectId = string.Empty;
		public int count = -1;		
	}
	[Serializable]
	public class ZombieWave
	{		
		public List<ObjectIdxCount> objects;
		public int spawnCount = 10;
		public int aliveCount = 10;
		public int crawlers = 0;
		public int runners = 0;
		public int elites = 0;
		public float waveDelay = 5.0f;
		public int zombieLevel = 1;
		public float hpStart = 20;
		public float damageStart = 5;		
	}	
	public List< ZombieWave > zombieWaves;
	/// <summary>
	/// -1 means no wave has started yet. Update then starts the first one.
	/// </summary>
	public int currentWave = -1;
	int maxSpawnCount = 10;
	int maxAliveCount = 10;	
	int maxCrawlers = 1;	
	int maxRunners = 1;
	int maxElites;
	public int zombieLevel = 1;
	public float zombieHpStart = 50.0f;
	public float zombieDamageStart = 5.0f;	
	public float zombieScaleRangeStart = 1.3f;
	public float zombieScaleRangeEnd = 1.3f;
	public float minDistToTarget = 70.0f;
	public float maxDistToTarget = 200.0f;
	/// <summary>
	/// Number of recently used spawn points that are avoided before the history is cleared.
	/// </summary>
	public int maxSpawnPointsHistory = 5;
	List<int> spawnPointsRandomCache = new List<int>();
	List<GameObject> spawnPoints;
	List<GameObject> zombiesSpawnedAlive;
	int spawnCount = 0;
	int spawnCrawlers = 0;
	int spawnRunners = 0;
	int spawnElites = 0;
	List<int> spawnPointsHistoryList;
	float spawnDelay = 0;
	float waveTimer = 0;
	int spawnToPlayerIdx = 0;
}
