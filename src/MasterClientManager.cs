/*
 * Lets clients elect a new Photon master client when the current one seems stalled. Every 10 or 11
 * seconds each client publishes its PhotonNetwork.time as a player custom property, then compares
 * the master client's last published time with its own. If they are more than 55 seconds apart, it
 * gathers every player's published time. Among players within 15 seconds it picks the one with the
 * lowest ID, and only that player calls SetMasterClient on itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MasterClientManager : MonoBehaviour
{
	public class MCPlayer
	{
		public PhotonPlayer photonPlayer;
		/// <summary>
		/// Absolute distance in seconds from local network time, with wraparound handled.
		/// </summary>
		public double timeDiff;
		
		public MCPlayer(PhotonPlayer _player, double _timeDiff)
		{
			photonPlayer = _player;
			timeDiff = _timeDiff;
		}
	}
	
	private const float UpdateTimeTimer					= 10.0f; 
	private const double MaxTimeDifferenceToChangeMasterClient	= 55.0;
	
	/// <summary>
	/// GetTimeDiff treats time as wrapping at this value.
	/// </summary>
	private const double MAX_TIME_VALUE					= 4294967.5;
	private const double HALF_MAX_TIME_VALUE			= MAX_TIME_VALUE / 2.0;
	
	private float timer = 0.0f;
	
	private List<MCPlayer> players = new List<MCPlayer>();
	
	void Start()
	{
		
	}

	void Update()
	{
		if(PhotonNetwork.connected && PhotonNetwork.room != null && PhotonNetwork.player != null && PhotonNetwork.player.ID != -1) {
			UpdateMCManager();
		}
	}
	
	private void UpdateMCManager()
	{
		if(timer <= 0.0f) {
			
			// Range(0,2) on ints returns 0 or 1, which staggers when clients publish.
			timer = UpdateTimeTimer + UnityEngine.Random.Range(0,2);
			
			ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable ();
			customProperties.Add("MasterClientManagerTime", PhotonNetwork.time);
			PhotonNetwork.player.SetCustomProperties(customProperties);
			
			// A master client with no published time counts as 0, which usually exceeds the limit
			// and starts an election.
			double masterClientTime = 0.0;
			if(PhotonNetwork.masterClient != null && PhotonNetwork.masterClient.customProperties["MasterClientManagerTime"] != null) {
				masterClientTime = (double)PhotonNetwork.masterClient.customProperties["MasterClientManagerTime"];
			}
			
			double timeDiff = GetTimeDiff(masterClientTime, PhotonNetwork.time);
			if(timeDiff > MaxTimeDifferenceToChangeMasterClient) {
				players.Clear();
				foreach(PhotonPlayer player in PhotonNetwork.playerList) {
					
					double playerTime = 0.0;
					if(player.customProperties["MasterClientManagerTime"] != null) {
						playerTime = (double)player.customProperties["MasterClientManagerTime"];
					}
					
					players.Add(new MCPlayer(player, GetTimeDiff(playerTime, PhotonNetwork.time)));
				}
				players.Sort(SortPlayers);
				
				MCPlayer newMCPlayer = null;
				foreach(MCPlayer mcPlayer in players) {
					if(mcPlayer.timeDiff <= 15.0) {
						// Since every client applies the same lowest-ID rule, clients with
						// matching views pick the same player.
						if(newMCPlayer == null || newMCPlayer.photonPlayer.ID > mcPlayer.photonPlayer.ID) {
							newMCPlayer = mcPlayer;
						}
					}
				}
				
				if(newMCPlayer != null && newMCPlayer.photonPlayer == PhotonNetwork.player) {
					PhotonNetwork.SetMasterClient(PhotonNetwork.player);
				}
			}
		} else {
			timer -= Time.unscaledDeltaTime;
		}
	}
	
	static private int SortPlayers(MCPlayer A, MCPlayer B)  
	{
		double difference = B.timeDiff - A.timeDiff;
		return difference > 0.0 ? 1 : ( difference < 0.0 ? -1 : 0  );
	}
	
	private double GetTimeDiff(double time1, double time2)
	{
		// Example: time1 5, time2 4294960 gives -4294955, which is below minus half, so adding MAX
		// gives 12.5.
		double returnTime = time1 - time2;
		if(returnTime < -HALF_MAX_TIME_VALUE) {
			returnTime += MAX_TIME_VALUE;
		}
		if(returnTime > HALF_MAX_TIME_VALUE) {
			returnTime -= MAX_TIME_VALUE;
		}
		return returnTime >= 0.0 ? returnTime : -returnTime;
	}
}
