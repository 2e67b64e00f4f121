/*
 * Turns this object toward the best-scoring living enemy each frame while auto-aim is on. Awake
 * picks the yaw transform (this object) and the pitch transform (a direct child named LookObject).
 * Start then builds the enemy faction list from the game mode and the local team. Each Update,
 * GetPossibleTarget scores every candidate, returns the aim point of the best one and stores its
 * score in currentTargetVisibilityPower. UpdateLookAt then turns yaw and pitch toward that point
 * by a step scaled by that score. Both the per-instance AutoAimEnabled switch and the global
 * GlobalManager.AUTO_AIM flag must be set for anything to happen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalraTix;
public class AutoAimController : MonoBehaviour
{
    /// <summary>
    /// Yaw transform, rotated only about Y by UpdateLookAt.
    /// </summary>
    private Transform objectRotationX;
	private Transform objectRotationY;
	/// <summary>
	/// Set to the same child as objectRotationY; its position and forward are the origin and view
	/// direction for target scoring.
	/// </summary>
	private Transform lookObject;

    private GameObject currentTarget;

	private GameManager gameManager;

	public bool AutoAimEnabled = true;
	public float AutoAimPower = 10f;
	public float AutoAimDistVisibility = 50f;
	public float AutoAimAngleVisibilityMin = 1f;
	public float AutoAimAngleVisibilityMax = 10f;
	public float AutoAimAngleVisibilityMaxDist = 50f;

	/// <summary>
	/// Score of the target chosen by the last GetPossibleTarget call; multiplies the per-frame turn
	/// step, so better-scored targets pull the aim faster.
	/// </summary>
	private float currentTargetVisibilityPower = 1f;

	private List<string> enemyFactions = new List<string>();

	void Awake()
	{
		objectRotationX = this.transform;

		// Only direct children are searched, and the first one named LookObject is used.
		foreach (Transform t in this.gameObject.transform)
		{
			if (t.gameObject.name == "LookObject")
			{
				lookObject = t;
				objectRotationY = t;
				break;
			}
		}
	}

	void Start()
	{
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;


		// Zombies are always enemies. In "DM" every player is also an enemy; any other mode adds
		// the other team (offline the player is always on Team A).
		enemyFactions.Clear();

		enemyFactions.Add("Zombie");

		// Online, the mode comes from the Photon room's custom properties; offline, it comes from
		// the static GameManager.gameMode.
		string GameModeStr = GlobalManager.Instance.OnlineGame ? (string)PhotonNetwork.room.customProperties["GameMode"] : GameManager.gameMode;

		if (GameModeStr == "DM")
		{
			enemyFactions.Add("Player");
		}
		else
		{
			string localteam = GlobalManager.Instance.OnlineGame ? (string)PhotonNetwork.player.customProperties["TeamName"] : "Team A";
			if (localteam == "Team A")
				enemyFactions.Add("Team B");
			else
				enemyFactions.Add("Team A");
		}
	}

	void Update()
	{
		if (!AutoAimEnabled)
			return;
		
		if (!GlobalManager.AUTO_AIM)
			return;

		Vector3 box;
		GameObject possibleTarget = GetPossibleTarget(out box);

		// A null result clears currentTarget, so no rotation happens on a frame with no candidate.
		if (currentTarget != possibleTarget)
		{
			currentTarget = possibleTarget;
		}

		if (currentTarget)
		{
			UpdateLookAt(box);
		}
	}

	GameObject GetPossibleTarget(out Vector3 o_targetPos)
	{
		GameObject possibleTarget = null;
		Vector3 targetPos = Vector3.zero;

		float possibleVisibility = 0f;

		// Returns null with a zero aim point when there are no factions to search.
		if (enemyFactions.Count == 0)
		{
			o_targetPos = targetPos;
			return null;
		}

		foreach (string faction in enemyFactions)
		{
			List<GameObject> playersList = FactionManager.GetObjectsFromFaction(faction);

			for (int i = 0; i < playersList.Count; i++)
			{
				GameObject player = playersList[i];

				// Skips this object when it belongs to an enemy faction, as in DM mode.
				if (player == this.gameObject)
					continue;

				PlayerDamage playerDamage = player.GetComponent<PlayerDamage>();

				if (playerDamage.IsDead())
					continue;

				Vector3 bodyPos = playerDamage.GetBodyBoxPosition();

				Vector3 targetBodyDir = bodyPos - lookObject.position;
				// The squared distance is compared with the squared limit, which avoids a square
				// root.
				float targetBodyDist = targetBodyDir.sqrMagnitude;
				targetBodyDir.Normalize();

				if (targetBodyDist > AutoAimDistVisibility * AutoAimDistVisibility)
					continue;

				float angleBody = Vector3.Angle(lookObject.forward, targetBodyDir);

				Vector3 headPos = playerDamage.GetHeadBoxPosition();

				Vector3 targetHeadDir = headPos - lookObject.position;
				targetHeadDir.Normalize();
				float angleHead = Vector3.Angle(lookObject.forward, targetHeadDir);

				// Whichever of head or body is closer to the view direction sets the angle used
				// for scoring.
				if (angleHead < angleBody)
					angleBody = angleHead;

				// The allowed angle is computed from the squared distance clamped to 0..MaxDist²,
				// with AutoAimAngleVisibilityMax given for the near end and
				// AutoAimAngleVisibilityMin for the far end.
				float angleVisibility = UtilsMath.LinearFunc(0f, AutoAimAngleVisibilityMaxDist * AutoAimAngleVisibilityMaxDist,
					AutoAimAngleVisibilityMax, AutoAimAngleVisibilityMin, Mathf.Clamp(targetBodyDist, 0f, AutoAimAngleVisibilityMaxDist * AutoAimAngleVisibilityMaxDist));
				if (angleBody > angleVisibility)
					continue;

				// Both factors shrink toward zero at the limits. For example, at distance 25 with
				// a limit of 50: 1 - 625/2500 = 0.75; at angle 2 against a threshold of 8: 1 -
				// 0.25 = 0.75; the score is 0.5625.
				float visibilityPower = (1f - targetBodyDist / (AutoAimDistVisibility * AutoAimDistVisibility)) * (1f - angleBody / angleVisibility);

				if (possibleTarget == null || possibleVisibility < visibilityPower)
				{
					possibleTarget = player;
					possibleVisibility = visibilityPower;
					// The head is chosen when its angle was the smaller or equal one, because
					// angleBody then equals angleHead.
					targetPos = angleHead == angleBody ? headPos : bodyPos;

					currentTargetVisibilityPower = visibilityPower;
				}
			}
		}

		o_targetPos = targetPos;

		return possibleTarget;
	}

	void UpdateLookAt(Vector3 box)
	{
		//Body
		Vector3 boxDir = box - objectRotationY.position;
		// Yaw uses the horizontal direction only.
		Vector3 boxDirFlat = boxDir;
		boxDirFlat.y = 0f;
		boxDirFlat.Normalize();

		Vector3 boxDirLocal = objectRotationY.InverseTransformDirection(boxDir);
		Vector3 boxDirLocalFlat = boxDirLocal;
		// Zeroing local x keeps only the up/forward part of the direction for the pitch
		// calculation.
		boxDirLocalFlat.x = 0f;
		boxDirLocalFlat.Normalize();

		Quaternion deltaRotBody = Quaternion.FromToRotation(objectRotationX.forward, boxDirFlat);
		float angleBody = UtilsMath.NormalizeAngle(deltaRotBody.eulerAngles.y);

		// The step is score × AutoAimPower × deltaTime in degrees, signed toward the target. For
		// example, 0.5625 × 10 × 0.02 gives 0.1125°.
		float deltaAngleBody = currentTargetVisibilityPower * AutoAimPower * Time.deltaTime * Mathf.Sign(angleBody);

		// If the step would overshoot, the remaining angle is applied instead, so the aim stops
		// exactly on target.
		if (Mathf.Abs(deltaAngleBody) < Mathf.Abs(angleBody))
			objectRotationX.Rotate(0f, deltaAngleBody, 0f);
		else
			objectRotationX.Rotate(0f, angleBody, 0f);

		//Head
		Vector3 boxDirHead = box - objectRotationY.position;
		Vector3 boxDirLocalHead = objectRotationY.InverseTransformDirection(boxDirHead);
		Vector3 boxDirLocalFlatHead = boxDirLocalHead;
		boxDirLocalFlatHead.x = 0f;
		boxDirLocalFlatHead.Normalize();

		// Pitch is adjusted only when the target was within 90° of the body's facing before this
		// frame's yaw turn.
		if (Mathf.Abs(angleBody) < 90f)
		{
			Quaternion deltaRotHead = Quaternion.FromToRotation(Vector3.forward, boxDirLocalFlat);
			Vector3 eulerHead = deltaRotHead.eulerAngles;
			float angleX = UtilsMath.NormalizeAngle(eulerHead.x);

			float angleXFlat = UtilsMath.NormalizeAngle(Quaternion.FromToRotation(Vector3.forward, boxDirLocalFlatHead).eulerAngles.x);

			// The smaller of the two pitch corrections is used.
			if (Mathf.Abs(angleXFlat) < Mathf.Abs(angleX))
				angleX = angleXFlat;

			float deltaAngleHead = currentTargetVisibilityPower * AutoAimPower * Time.deltaTime * Mathf.Sign(angleX);

			float resAngleHead = 0f;
			if (Mathf.Abs(deltaAngleHead) < Mathf.Abs(angleX))
			{
				resAngleHead = objectRotationY.localEulerAngles.x + deltaAngleHead;	
			}
			else
			{
				resAngleHead = objectRotationY.localEulerAngles.x + angleX;
			}

			// Pitch keeps moving only while the world pitch is under 60° in the direction of
			// travel, which roughly limits it to ±60°.
			if ((deltaAngleHead >= 0f && UtilsMath.NormalizeAngle(objectRotationY.eulerAngles.x) < 60f) || (deltaAngleHead < 0f && UtilsMath.NormalizeAngle(objectRotationY.eulerAngles.x) > -60f))
				objectRotationY.localEulerAngles = new Vector3(resAngleHead, objectRotationY.localEulerAngles.y, 0f);
		}
	}

	//not used
	void UpdateLookAtOld(Vector3 body, Vector3 head)
	{
		//Body
		Vector3 targetBodyDir = body - objectRotationY.position;
		Vector3 targetBodyDirFlat = targetBodyDir;
		targetBodyDirFlat.y = 0f;
		targetBodyDirFlat.Normalize();

		Vector3 targetBodyDirLocal = objectRotationY.InverseTransformDirection(targetBodyDir);
		Vector3 targetBodyDirLocalFlat = targetBodyDirLocal;
		targetBodyDirLocalFlat.x = 0f;
		targetBodyDirLocalFlat.Normalize();

		Quaternion deltaRotBody = Quaternion.FromToRotation(objectRotationX.forward, targetBodyDirFlat);
		float angleBody = UtilsMath.NormalizeAngle(deltaRotBody.eulerAngles.y);

		float deltaAngleBody = currentTargetVisibilityPower * AutoAimPower * Time.deltaTime * Mathf.Sign(angleBody);

		if (Mathf.Abs(deltaAngleBody) < Mathf.Abs(angleBody))
			objectRotationX.Rotate(0f, deltaAngleBody, 0f);
		else
			objectRotationX.Rotate(0f, angleBody, 0f);

		//Head
		Vector3 targetHeadDir = head - objectRotationY.position;
		Vector3 targetHeadDirLocal = objectRotationY.InverseTransformDirection(targetHeadDir);
		Vector3 targetHeadDirLocalFlat = targetHeadDirLocal;
		targetHeadDirLocalFlat.x = 0f;
		targetHeadDirLocalFlat.Normalize();

		if (Mathf.Abs(angleBody) < 90f)
		{
			Quaternion deltaRotHead = Quaternion.FromToRotation(Vector3.forward, targetBodyDirLocalFlat);
			Vector3 eulerHead = deltaRotHead.eulerAngles;
			float angleX = UtilsMath.NormalizeAngle(eulerHead.x);

			float angleXFlat = UtilsMath.NormalizeAngle(Quaternion.FromToRotation(Vector3.forward, targetHeadDirLocalFlat).eulerAngles.x);

			if (Mathf.Abs(angleXFlat) < Mathf.Abs(angleX))
				angleX = angleXFlat;

			float deltaAngleHead = currentTargetVisibilityPower * AutoAimPower * Time.deltaTime * Mathf.Sign(angleX);

			float resAngleHead = 0f;
			if (Mathf.Abs(deltaAngleHead) < Mathf.Abs(angleX))
			{
				resAngleHead = objectRotationY.localEulerAngles.x + deltaAngleHead;	
			}
			else
			{
				resAngleHead = objectRotationY.localEulerAngles.x + angleX;
			}

			if ((deltaAngleHead >= 0f && UtilsMath.NormalizeAngle(objectRotationY.eulerAngles.x) < 60f) || (deltaAngleHead < 0f && UtilsMath.NormalizeAngle(objectRotationY.eulerAngles.x) > -60f))
				objectRotationY.localEulerAngles = new Vector3(resAngleHead, objectRotationY.localEulerAngles.y, 0f);
		}
	}

	public void EnableAutoAim(bool value)
	{
		// Only the per-instance switch changes here; GlobalManager.AUTO_AIM is checked separately
		// in Update.
		AutoAimEnabled = value;
	}
}
