/*
 * Enables the contrast color effect from the stored Contrast setting, keeping it on when no
 * setting exists; any value above 0 counts as on.
 */
using UnityEngine;

public class PostEffectsHelper : MonoBehaviour
{
    public AmplifyColorEffect contrastEffect;

    void Start()
    {
        CheckActiveEffects();
    }

    public void CheckActiveEffects()
    {
        // contrast
        bool enableIt = true;
        if (PlayerPrefs.HasKey("Contrast"))
        {
            enableIt = PlayerPrefs.GetInt("Contrast", 1) > 0;
        }
        contrastEffect.enabled = enableIt;
    }
}
