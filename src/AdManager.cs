/*
 * Keeps one interstitial ad that lives across scene loads. The first instance survives and any
 * later one destroys itself. Start creates and loads the ad, and ShowAd shows it when it is ready.
 * Each ShowAd call on an existing ad starts a 20 second countdown, after which Update requests a
 * new load if the ad is still not loaded.
 */
using UnityEngine;

public class AdManager : UnityEngine.MonoBehaviour
{
    public static AdManager Instance = null;
    GoogleMobileAds.Api.InterstitialAd m_interstitial;
    /// <summary>
    /// Seconds of real time left before Update checks whether to reload. ShowAd sets it to 20, and
    /// Update only counts it down while it is above zero.
    /// </summary>
    float m_checkRequestTimer = 0;
    void Awake()
    {
        // A second AdManager, for example one from a scene that is loaded again, removes itself so
        // the static Instance keeps pointing at the first one.
        if (Instance != null)
        {
            Debug.LogWarning("AdManager Error!");
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        CheckInterstitial();
    }

    public void CheckInterstitial()
    {
        // The ad object is created only once, so later calls do nothing while it exists. Reloading
        // an existing ad is left to Update.
        if (m_interstitial == null)
        {
            string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
            m_interstitial = new GoogleMobileAds.Api.InterstitialAd(adUnitId);
            GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
            m_interstitial.LoadAd(request);
        }
    }

    public void ShowAd()
    {
        if (m_interstitial != null)
        {
            if (m_interstitial.IsLoaded())
            {
                m_interstitial.Show();
                m_checkRequestTimer = 20;
            }
            else
            {
                // The countdown is armed even when nothing was shown, so an ad that failed to load
                // is requested again 20 seconds later.
                m_checkRequestTimer = 20;
            }
        }
        else
        {
            CheckInterstitial();
        }
    }

    public void OnDestroy()
    {
        if (m_interstitial != null)
        {
            // Releases the ad object when this manager goes away.
            m_interstitial.Destroy();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_interstitial == null)
            return;
        if (m_checkRequestTimer > 0)
        {
            // Unscaled time keeps the countdown running while Time.timeScale is zero.
            m_checkRequestTimer -= Time.unscaledDeltaTime;
            if (m_checkRequestTimer <= 0 && !m_interstitial.IsLoaded())
            {
                GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
                m_interstitial.LoadAd(request);
            }
        }
    }
}
