/*
 * Adds this GameObject to its named faction through FactionManager and removes it again. Unpooled
 * objects join once in Start; pooled ones join on each OnSpawned call. OnDespawned, OnDestroy and
 * OnDeath all request removal, so one object can be removed more than once.
 */
using UnityEngine;
using System;

public class FactionComp : MonoBehaviour
{
    /// <summary>
    /// An empty name skips both adding and removing, and only the add paths log a warning.
    /// </summary>
    public string faction = String.Empty;
    public bool usingPool = true;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Pooled objects are skipped here because OnSpawned adds them, which keeps them from being
        // added twice.
        if (usingPool == false)
        {
            if (faction.Length > 0)
            {
                FactionManager.AddObjectToFaction(gameObject, faction);
            }
            else
            {
                Debug.LogWarning("Invalid faction name");
            }
        }
    }

    private void OnSpawned()
    {
        if (faction.Length > 0)
        {
            FactionManager.AddObjectToFaction(gameObject, faction);
        }
        else
        {
            Debug.LogWarning("Invalid faction name");
        }
    }

    private void OnDespawned()
    {
        if (faction.Length > 0)
        {
            FactionManager.RemoveObjectFromFaction(gameObject, faction);
        }
    }

    private void OnDestroy()
    {
        if (faction.Length > 0)
        {
            FactionManager.RemoveObjectFromFaction(gameObject, faction);
        }
    }

    public void OnDeath()
    {
        if (faction.Length > 0)
        {
            FactionManager.RemoveObjectFromFaction(gameObject, faction);
        }
    }


}
