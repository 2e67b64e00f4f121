/*
 * Queues XP and cash gifts with unique ids. GetGift returns the oldest queued gift, and
 * CollectGift runs its callback and then removes it from the queue.
 */
using GalraTix;
using System.Collections.Generic;
using UnityEngine;

public class GiftManager : MonoBehaviour
{
	public List<Gift> arrGifts = new List<Gift>();

	public GiftManager()
	{
	
	}
	
	public void AddGift(int _id, string _msg, int _xp, int _cash, CollectAction _callback)
	{
		// A gift whose id is already queued is dropped, and the queued one is kept unchanged.
		if (!CheckGift(_id)) arrGifts.Add(new Gift(_id, _msg, _xp, _cash, _callback));
	}

	public Gift GetGift()
	{
		return ( arrGifts.Count > 0 ? arrGifts[0] : null );
	}

	public bool CheckGift(int _id)
	{
		return (arrGifts.Find(x => x.id == _id) != null);
	}

	public void CollectGift(Gift gift)
	{
		gift.CollectReward();
		arrGifts.Remove(gift);
	}

	public delegate void CollectAction(Gift gift);

	public class Gift
	{
		public int id;
		public string message;
		public int xpReward;
		public int cashReward;
		public CollectAction collectCallback;

		public Gift(int _id, string _msg, int _xp, int _cash, CollectAction _callback)
		{
			id = _id;
			message = _msg;
			xpReward = _xp;
			cashReward = _cash;
			collectCallback = _callback;
		}

		public void CollectReward()
		{
		    // With no callback, collecting a gift only removes it from the queue.
		    if (collectCallback != null)
				collectCallback(this);
		}
	}
}
