/*
 * Shows a name label and a health bar above the last character the local player hit, for six
 * seconds after the latest hit. OnEvent picks the target from PLAYER_HIT events, matching the
 * shooter by network player ID in online games and by object name offline. Update counts the timer
 * down and clears the target, and OnGUI draws it each frame while it is set. The EventsManager
 * handler is registered in Start and removed in OnDestroy.
 */
using UnityEngine;

public class PlayerTargetManager : MonoBehaviour
{
    public GUISkin guiSKin;

    /// <summary>
    /// target, targetDmg and targetZombieComp are always set and cleared together; targetZombieComp
    /// stays null when the victim has no ZombieAiController.
    /// </summary>
    private Transform target = null;	private ZombieAiController targetZombieComp;	// gui use

    private PlayerDamage targetDmg;

    private float resetTargetTimer = 0f;
    GUIStyle hpStyle = new GUIStyle();
    Color firstColor = new Color(0.91f, 0.24f, 0.25f, 1.0f);

    public Texture2D hpLine;
    // Use this for initialization
    void Awake()
    {
        // Needs guiSKin assigned before Awake; it copies the skin's font and label size so hpStyle
        // matches its labels.
        hpStyle.font = guiSKin.font;
        hpStyle.fontSize = guiSKin.GetStyle("Label").fontSize;
        hpStyle.normal.textColor = Color.white;
        hpStyle.alignment = TextAnchor.MiddleCenter;
    }

    // Use this for initialization
    void Start()
    {
        EventsManager.Register(OnEvent);
    }

    void OnDestroy()
    {
        EventsManager.UnRegister(OnEvent);
    }

    // Update is called once per frame
    void Update()
    {
        // reset target once the timer runs out
        if (target != null)
        {
            // Each new hit resets the timer to 6 s, so the target clears only six seconds after
            // the last hit.
            if (resetTargetTimer > 0f)
            {
                resetTargetTimer -= Time.deltaTime;
            }
            else
            {
                resetTargetTimer = 0f;
                target = null;
                targetDmg = null;
                targetZombieComp = null;
            }
        }
    }

    void OnEvent(EventsManager sender, GameEventArgs _event)
    {
        // i don't receive it if I'm not on myself
        if (!enabled) return;

        switch (_event.nType)
        {
            case eEventType.PLAYER_HIT:
                if (GlobalManager.Instance.OnlineGame)
                {
                    int shooterId = _event.nParam1;
                    GameObject victim = _event.obj1;

                    // Victims without PlayerDamage are ignored, as are victims with an enabled
                    // DrawPlayerName component; a victim whose DrawPlayerName is disabled is still
                    // tracked.
                    if (PhotonNetwork.player.ID == shooterId && victim.GetComponent<PlayerDamage>())
                    {
                        if (victim.GetComponent<DrawPlayerName>() == null ||
                            (victim.GetComponent<DrawPlayerName>() != null && !victim.GetComponent<DrawPlayerName>().enabled))
                        {
                            target = victim.transform;
                            targetDmg = victim.GetComponent<PlayerDamage>();
                            targetZombieComp = victim.GetComponent<ZombieAiController>();
                            resetTargetTimer = 6.0f;
                        }
                    }
                }
                else
                {
                    string shooterName = _event.strParam2;
                    GameObject victim = _event.obj1;

                    // Offline, the shooter is matched by comparing strParam2 with this object's
                    // name, so renaming the player object stops tracking.
                    if (shooterName == gameObject.name && victim.GetComponent<PlayerDamage>())
                    {
                        if (victim.GetComponent<DrawPlayerName>() == null ||
                            (victim.GetComponent<DrawPlayerName>() != null && !victim.GetComponent<DrawPlayerName>().enabled))
                        {
                            target = victim.transform;
                            targetDmg = victim.GetComponent<PlayerDamage>();
                            targetZombieComp = victim.GetComponent<ZombieAiController>();
                            resetTargetTimer = 6.0f;
                        }
                    }
                }




                break;
            default:
                // unhandled event!
                break;
        }

    }

    void OnGUI()
    {
        if (target == null) return;

        // Skips drawing while time is effectively stopped, with timeScale at or below 0.001.
        if (Time.timeScale <= 0.001f)
            return;


        GUI.skin = guiSKin;
        GUI.depth = 2;

        float highThing = 0;
        GUI.color = firstColor;

        if (Camera.main)
        {
            float height = 2.3f;
            if (targetZombieComp != null)
                height = targetZombieComp.height;

            // draws the enemy's target health line above his head
            Vector3 screenPos = Camera.main.WorldToScreenPoint(target.position + new Vector3(0, height, 0));
            // Lifts the label and bar by three pixels per unit of camera depth, capped at 30: a
            // target 5 units away rises 15 pixels, and one 20 units away rises 30.
            if (screenPos.z * 3f < 30)
            {
                highThing = screenPos.z * 3f;
            }
            else
            {
                highThing = 30;
            }

            // A negative depth means the point is behind the camera, where WorldToScreenPoint
            // would mirror it onto the screen.
            if (screenPos.z > 0)
            {
                float hp = targetDmg.currentHp;

                // The name is drawn before GUI.color is switched, so it keeps firstColor; the
                // player's own object gets no name label.
                if (target != gameObject.transform)
                {
                    // displays the victim's name
                    GUI.Label(new Rect(screenPos.x - Screen.width * 0.05f, Screen.height - screenPos.y - 5f - highThing, Screen.width * 0.1f, Screen.height * 0.02f), target.name, hpStyle);
                }

                if (hp > 60f)
                    GUI.color = Color.green;
                else if (hp > 30f)
                    GUI.color = Color.yellow;
                else
                    GUI.color = Color.red;

                // The box width comes from hp and the fill width from currentHp, both at 0.001 of
                // screen width per point and sharing one left edge. On a 1000-pixel screen, hp 100
                // and currentHp 45 give a 100-pixel box with a 45-pixel yellow fill.
                GUI.Box(new Rect(screenPos.x - targetDmg.hp * Screen.width * 0.001f / 2.0f, Screen.height - screenPos.y + Screen.height * 0.025f - highThing, targetDmg.hp * Screen.width * 0.001f, Screen.height * 0.006f), string.Empty);
                GUI.DrawTexture(new Rect(screenPos.x - targetDmg.hp * Screen.width * 0.001f / 2.0f, Screen.height - screenPos.y + Screen.height * 0.025f - highThing, hp * Screen.width * 0.001f, Screen.height * 0.006f), hpLine, ScaleMode.StretchToFill);
            }
        }
    }

}
