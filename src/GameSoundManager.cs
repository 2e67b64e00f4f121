/*
 * Rate-limits sounds by class. GetSoundTicket grants a ticket only while fewer than _maxTickets of
 * that class are live, and each ticket expires when Update has counted its timer down. Counts live
 * in a static dictionary while tickets belong to this instance, so OnDestroy gives back the count
 * of every ticket still held.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameSoundManager : MonoBehaviour
{
	public static GameSoundManager Instance;
	/// <summary>
	/// The counts are static, so they outlast this component; the tickets are per instance and give
	/// their counts back when the instance goes.
	/// </summary>
	private static Dictionary<int, int> ticketsClassCount = new Dictionary<int, int>();

	private List<SoundTicket> tickets = new List<SoundTicket>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
		foreach (SoundTicket ticket in tickets)
			PopTicket(ticket.soundClass);
	}

	void Start()
	{
	
	}

	void Update()
	{
		// Removing at i and then stepping i back keeps the ticket that shifts into slot i from
		// being skipped.
		for (int i = 0; i < tickets.Count; i++)
		{
			SoundTicket ticket = tickets[i];
			ticket.expireTimer -= Time.deltaTime;
			if (ticket.expireTimer <= 0.0f)
			{
				PopTicket(ticket.soundClass);
				tickets.RemoveAt(i);
				--i;
				continue;
			}
		}
	}

	private void PushTicket(int _class, float timer)
	{
		tickets.Add(new SoundTicket(timer, _class));
		IncreaseTicketClassCount(_class);
	}

	private void PopTicket(int _class)
	{
		DecreaseTicketClassCount(_class);
	}

	/// <summary>
	/// With _maxTickets 2 and two live class-3 tickets, a third request returns false until one of
	/// them expires.
	/// </summary>
	public bool GetSoundTicket(int _class, int _maxTickets, float timer)
	{
		bool returnValue = false;
		if (GetTicketClassCount(_class) < _maxTickets)
		{
			PushTicket(_class, timer);
			returnValue = true;
		}
		return returnValue;
	}

	private int GetTicketClassCount(int _class)
	{
		int returnValue = 0;
		if (ticketsClassCount.ContainsKey(_class)) returnValue = ticketsClassCount[_class];
		return returnValue;
	}

	private void IncreaseTicketClassCount(int _class)
	{
		if (!ticketsClassCount.ContainsKey(_class)) ticketsClassCount.Add(_class, 1);
		else ++ticketsClassCount[_class];
	}

	private void DecreaseTicketClassCount(int _class)
	{
		// A class with no entry is left alone, so a decrement never creates a count.
		if (ticketsClassCount.ContainsKey(_class)) --ticketsClassCount[_class];
	}

	public class SoundTicket
	{
		public float expireTimer;
		public int soundClass;

		public SoundTicket(float _timer, int _class)
		{
			expireTimer = _timer;
			soundClass = _class;
		}
	}
}
