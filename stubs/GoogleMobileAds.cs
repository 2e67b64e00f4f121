// Stand-in for Google Mobile Ads: interstitial ads that load and show at once, counted for the host.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class InterstitialAd
	{
		// Host: how many ads were shown by all interstitials since the last Engine.Reset.
		public static int totalShowCount;
		private bool m_loaded;

		static InterstitialAd()
		{
			Engine.AddResetHook(() => totalShowCount = 0);
		}

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			m_loaded = true;
		}

		public bool IsLoaded()
		{
			return m_loaded;
		}

		public void Show()
		{
			if (!m_loaded)
				return;
			m_loaded = false;
			totalShowCount++;
		}

		public void Destroy()
		{
			m_loaded = false;
		}
	}
}
