/*
 * Runs a leaderboard screen that registers a player, submits their kill total and lists ranked
 * entries fetched from a web service. ShowLeaderboard reads a saved username and password hash
 * from PlayerPrefs and picks the starting state. ChangeLeaderboardsState then starts the coroutine
 * for that state, and each coroutine moves the state on only if it is still the state that started
 * it. OnGUI draws a fixed 800x480 layout scaled to the screen, while Update handles drag scrolling
 * once the list has loaded. The register and submit steps share errorTimer, which sends the screen
 * back to REGISTER five seconds after an error.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class LeaderboardManager : MonoBehaviour {
	
	/// <summary>
	/// Posted as the hash field by all three requests.
	/// </summary>
	private static string gameHash = "YOUR_GAME_HASH";
	
	/// <summary>
	/// One parsed leaderboard row; rank comes from the row's position in the response, starting at
	/// 1.
	/// </summary>
	public class leaderboardEntry
	{
		public string name;
		public int score;
		public int rank;
		public int gamesWon;
		public int kills;
		
		public leaderboardEntry(string _name, int _rank, int _score, int _gamesWon, int _kills) {
			score = _score;
			name = _name;
			rank = _rank;
			gamesWon = _gamesWon;
			kills = _kills;
		}
	}
	
	public enum eLeaderboardsState {
		REGISTER = 0,
		REGISTER_LOADING,
		LOGIN,
		LOGIN_LOADING,
		MAIN,
	};
	
	/// <summary>
	/// All layout rects in this class are in this 800x480 space; OnGUI scales them to the real
	/// screen.
	/// </summary>
	private float originalWidth = 800;  // define here the original resolution
	private float originalHeight = 480;
	public GUIStyle levelText;
	public GUIStyle leaderboardText;
	public GUISkin blackGUISkin;
	public Texture2D unityBlackScreen;
	
	private GUIStyle tinyButtonStyle;
	private Vector3 scale;
	
	/// <summary>
	/// Gates both Update and OnGUI; set through ShowLeaderboard and HideLeaderboard.
	/// </summary>
	[NonSerialized]
	public bool ShowLeaderboardGUI;
	private eLeaderboardsState m_leaderboardsState = eLeaderboardsState.REGISTER;
	/// <summary>
	/// Seconds an error stays up. It counts down only on Repaint events in OnGUILeaderboards, then
	/// the state returns to REGISTER.
	/// </summary>
	private float errorTimer = 0.0f;
	
	private Color textColor = new Color(0.87f, 0.47f, 0.07f);
	private string username = string.Empty;
	private string password = string.Empty;
	/// <summary>
	/// MD5 of the password as hex digits with the dashes removed; this, not the typed password, is
	/// posted and saved.
	/// </summary>
	private string passwordHash = string.Empty;
	private string registerError = string.Empty;
	private string submitError = string.Empty;
	private string leaderboardError = string.Empty;
	
	private List<leaderboardEntry> leaderboardData = new List<leaderboardEntry>();
	
	/// <summary>
	/// Pointer position from the previous frame, used to get the per-frame drag delta.
	/// </summary>
	private Vector2 touchPos;
	
	/// <summary>
	/// True from entering MAIN until RequestLeaderboard finishes, whether it succeeds or fails;
	/// while true the list shows Loading and drag scrolling is off.
	/// </summary>
	private bool loadingLeaderboard = true;
	private int leaderboardScore = 0;
	private int leaderboardGamesWon = 0;
	private int leaderboardKills = 0;
	/// <summary>
	/// -1 means the player's name was not found in the response. Ranks start at 1, so only a found
	/// rank is drawn or highlighted.
	/// </summary>
	private int leaderboardRank = -1;
	
	private Vector2 leaderboardScroll;
	
	/// <summary>
	/// Scroll*Rect positions are relative to the scroll view's content, and their y is rewritten
	/// for each row while drawing.
	/// </summary>
	private static Rect showLeaderboardsGUIUserRect = new Rect(60, 120, 200, 30);
	private static Rect showLeaderboardsScoreGUIRect = new Rect(60, 150, 200, 30);
	private static Rect showLeaderboardsLoadingRect = new Rect(25, 80, 150, 40);
	private static Rect showLeaderboardsRankRect = new Rect(60, 180, 200, 30);
	private static Rect showLeaderboardsScrollInfoRank = new Rect(255, 100, 50, 30);
	private static Rect showLeaderboardsScrollInfoName = new Rect(315, 100, 100, 30);
	private static Rect showLeaderboardsScrollInfoScore = new Rect(465, 100, 80, 30);
	private static Rect showLeaderboardsScrollInfoGamesWon = new Rect(545, 100, 80, 30);
	private static Rect showLeaderboardsScrollInfoKills = new Rect(625, 100, 80, 30);
	private static Rect showLeaderboardsScrollRect = new Rect(260, 130, 285, 300);
	private static Rect showLeaderboardsScrollSizeRect = new Rect(0, 0, 265, 30);
	private static Rect showLeaderboardsScrollRankRect = new Rect(5, 30, 50, 30);
	private static Rect showLeaderboardsScrollNameRect = new Rect(55, 30, 100, 30);
	private static Rect showLeaderboardsScrollScoreRect = new Rect(205, 30, 80, 30);
	private static Rect showLeaderboardsScrollGamesWonRect = new Rect(285, 30, 80, 30);
	private static Rect showLeaderboardsScrollKillsRect = new Rect(365, 30, 80, 30);
	
	void Awake () {
		// Keeps the screen hidden until ShowLeaderboard is called.
		HideLeaderboard();
	}
	
	void Start()
	{
		// blackGUISkin must be assigned in the inspector; the Register button uses its button
		// style.
		tinyButtonStyle = blackGUISkin.button;
	}
	
	void Update () {
		if (!ShowLeaderboardGUI)
			return;
		OnUpdateLeaderboards();
	}
		
	void OnGUI () {
		
		if(!ShowLeaderboardGUI)
            return;
		
		GUI.skin = blackGUISkin;
		// On a 1600x960 screen scale becomes (2,2), so a rect at x=325 draws at x=650.
		scale.x = Screen.width/originalWidth;
		scale.y = Screen.height/originalHeight;
		scale.z = 1;
	
		// The matrix is restored afterwards so other OnGUI drawing is not scaled.
		var svMat = GUI.matrix;	
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, scale);
		OnGUILeaderboards();
		GUI.matrix = svMat;
    }
	
	void OnDestroy()
	{
		
	}

    /// <summary>
    /// A saved username together with a saved hash goes straight to LOGIN_LOADING, which submits.
    /// Any other case shows the register form. The fields are cleared first so input from an
    /// earlier visit is not reused.
    /// </summary>
    void OnChangeToLeaderboardsPage()
    {
        username = string.Empty;
		password = string.Empty;
		passwordHash = string.Empty;
		
		if(PlayerPrefs.HasKey("LeaderboardsUsername")) {
			username = PlayerPrefs.GetString("LeaderboardsUsername");
		}
		
		if(username.Length > 0) {
			if(PlayerPrefs.HasKey("LeaderboardsPassword")) {
				passwordHash = PlayerPrefs.GetString("LeaderboardsPassword");
				ChangeLeaderboardsState(eLeaderboardsState.LOGIN_LOADING);
			} else {
				ChangeLeaderboardsState(eLeaderboardsState.REGISTER);
			}
		}else {
			ChangeLeaderboardsState(eLeaderboardsState.REGISTER);
		}
    }

	/// <summary>
	/// Sets the state and starts the request that state needs; REGISTER needs no setup. Each call
	/// into a loading state or MAIN starts a new coroutine.
	/// </summary>
	private void ChangeLeaderboardsState(eLeaderboardsState state)
	{
		m_leaderboardsState = state;
		
		switch(m_leaderboardsState)
		{		
		case eLeaderboardsState.REGISTER_LOADING:
			registerError = string.Empty;
			StartCoroutine(RequestRegisterData());
			break;
		case eLeaderboardsState.LOGIN_LOADING:
			// The kill total is posted as both the score and the kills field, and games won is
			// always 0.
			int totalKills = GlobalManager.Instance.profile.TotalKills;
			Debug.Log("Total score: " + totalKills);
			int totalGamesWon = 0;
			int killsForChallenges = GlobalManager.Instance.profile.TotalKills;
			submitError = string.Empty;
			StartCoroutine(RequestSubmitData(totalKills, totalGamesWon, killsForChallenges));
			break;
			
		case eLeaderboardsState.MAIN:
			// Clears the list and the rank before fetching. The score shown is the local kill
			// total until the response supplies the server's value.
			leaderboardScore = GlobalManager.Instance.profile.TotalKills;
			loadingLeaderboard = true;
			leaderboardError = string.Empty;
			leaderboardData.Clear();
			leaderboardRank = -1;
			StartCoroutine(RequestLeaderboard());
			break;
		}
	}
	
	/// <summary>
	/// Posts the username and hash. A reply containing Done moves on to submitting. Any other
	/// reply, or a transport error, sets registerError and starts the five-second timer.
	/// </summary>
	IEnumerator RequestRegisterData()
	{
		WWWForm form = new WWWForm();
		form.AddField("hash", LeaderboardManager.gameHash);
		form.AddField("username", username);
		form.AddField("password", passwordHash);
				
		WWW req = new WWW("http://leaderboard.example/games/MaskedShooters/register.php", form);
			
		yield return req;
		
		if(!string.IsNullOrEmpty(req.error)) {
			Debug.Log(req.error);
			registerError = req.error;
			errorTimer = 5.0f;
		} else {
			Debug.Log(req.text);
			if(req.text.Contains("Done")) {
				// A reply that arrives after the state has changed does not override the new
				// state.
				if(m_leaderboardsState == eLeaderboardsState.REGISTER_LOADING) {
					ChangeLeaderboardsState(eLeaderboardsState.LOGIN_LOADING);
				}
			} else {
				registerError = req.text;
				errorTimer = 5.0f;
			}
		}
	}
	
	/// <summary>
	/// Posts the credentials with the totals. A reply containing Correct enters MAIN; anything else
	/// shows as submitError until the timer returns the screen to REGISTER.
	/// </summary>
	IEnumerator RequestSubmitData(int score, int gamesWon, int kills)
	{
		WWWForm form = new WWWForm();
		form.AddField("hash", LeaderboardManager.gameHash);
		form.AddField("username", username);
		form.AddField("password", passwordHash);
		form.AddField("score", score);
		form.AddField("games_won", gamesWon);
		form.AddField("kills", kills);
		
		WWW req = new WWW("http://leaderboard.example/games/MaskedShooters/submit_ms2.php", form);
			
		yield return req;
		
		if(!string.IsNullOrEmpty(req.error)) {
			Debug.Log(req.error);
			submitError = req.error;
			errorTimer = 5.0f;
		} else {
			Debug.Log(req.text);
			if(req.text.Contains("Correct")) {
				if(m_leaderboardsState == eLeaderboardsState.LOGIN_LOADING) {
					ChangeLeaderboardsState(eLeaderboardsState.MAIN);
				}
			} else {
				submitError = req.text;
				errorTimer = 5.0f;
			}
		}
	}
	
	/// <summary>
	/// Expects a space-separated reply with four tokens per row, in rank order: name, score, games
	/// won, kills.
	/// </summary>
	IEnumerator RequestLeaderboard()
	{
		WWWForm form = new WWWForm();
		form.AddField("hash", LeaderboardManager.gameHash);
		
		WWW req = new WWW("http://leaderboard.example/games/MaskedShooters/getleaderboard_ms2.php", form);
			
		yield return req;
		
		if(!string.IsNullOrEmpty(req.error)) {
			Debug.Log(req.error);
			leaderboardError = req.error;
			loadingLeaderboard = false;
		} else {
			loadingLeaderboard = false;
			string[] temp = req.text.Split(' ');
			
			int rank = 1;
			// The Length-3 bound ensures all four tokens exist and drops a trailing partial group.
			// With 9 tokens, rows start at i=0 and i=4, and i=8 fails 8<6. A non-numeric token
			// makes int.Parse throw, which ends the coroutine and keeps the rows already added.
			for(int i=0; i < temp.Length-3; i+=4) {
				leaderboardData.Add(new leaderboardEntry(temp[i], rank, int.Parse(temp[i+1]), int.Parse(temp[i+2]), int.Parse(temp[i+3])));
				// The row carrying the player's own name supplies the rank and totals shown at the
				// top.
				if(string.Compare(temp[i], username) == 0) {
					leaderboardRank = rank;
					leaderboardScore = int.Parse(temp[i+1]);
					leaderboardGamesWon = int.Parse(temp[i+2]);
					leaderboardKills = int.Parse(temp[i+3]);
					if(leaderboardScore != GlobalManager.Instance.profile.TotalKills) {
						// Runs when the server score and the local kill total differ by more than
						// 10000 and the rank is below 1000. It overwrites the local total with the
						// server's kills value, then saves and reloads the profile. Example: local
						// 500, server score 20000 at rank 3, difference 19500.
						if(Mathf.Abs(leaderboardScore - GlobalManager.Instance.profile.TotalKills) > 10000 && leaderboardRank<1000) {
							GlobalManager.Instance.profile.TotalKills = leaderboardKills;
							GlobalManager.Instance.SaveData();
							GlobalManager.Instance.LoadData(false);
						}
					}
				}
				rank++;
			}
		}
	}
	
	/// <summary>
	/// Drag scrolling, active only in MAIN after the list has loaded.
	/// </summary>
	private void OnUpdateLeaderboards()
	{
		if(m_leaderboardsState != eLeaderboardsState.MAIN)
			return;
		if(loadingLeaderboard == false) {
			if(Input.GetMouseButtonDown(0)) {
                touchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        	} else if(Input.GetMouseButton(0)) {
                Vector2 touchClickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                Vector2 dif = touchClickPos - touchPos;

                touchPos = touchClickPos;
				
                // Adds the raw vertical mouse delta. Mouse y grows upward, so dragging up raises
                // scroll.y.
                leaderboardScroll.y += dif.y;

				
				// The scroll range allows 30 units for each row beyond the first 10. With 25 rows,
				// dataMax is 15 and scroll is held to 0..450.
				int dataMax = leaderboardData.Count-10>0?leaderboardData.Count-10:0;
				leaderboardScroll.y = Mathf.Clamp(leaderboardScroll.y, 0, 30*dataMax);
			}
		}
	}
	
	private void OnGUILeaderboards()
	{
		
		DrawOutline(new Rect(325, 55, 150, 40), "Leaderboards", levelText, Color.black, textColor);
		switch(m_leaderboardsState)
		{
		case eLeaderboardsState.REGISTER:
			DrawOutline(new Rect(325, 100, 150, 40), "Register", levelText, Color.black, textColor);
			DrawOutline(new Rect(165, 160, 130, 60), "Username", levelText, Color.black, textColor); 
			// The username is rebuilt on every GUI event from the field text. Only ASCII letters
			// and digits are kept, up to 10 of them, so "ab c!d" becomes "abcd".
			string usernameTemp = GUI.TextField(new Rect(300, 165, 200, 50), username);
			username = string.Empty;
			for(int i=0, size=usernameTemp.Length; i<size; i++) {
				if((usernameTemp[i]>='a' && usernameTemp[i] <= 'z') || 
					(usernameTemp[i]>='A' && usernameTemp[i] <= 'Z') ||
					(usernameTemp[i]>='0' && usernameTemp[i] <= '9')) {
					username += usernameTemp[i];
					if(username.Length == 10) {	// max size of username
						break;	
					}
				}
			}
			
			DrawOutline(new Rect(165, 230, 130, 60), "Password", levelText, Color.black, textColor);
			password  = GUI.PasswordField(new Rect(300, 235, 200, 50), password, '*');
			if(password.Length > 20) {	// max size of password
				password = password.Substring(0, 20);
			}
			
			if(GUI.Button(new Rect(325, 375, 150, 50), "Register", tinyButtonStyle)) {
				if(username.Length > 0 && password.Length > 0) {
					// Both values are saved before the request, so the next visit skips the form
					// and submits directly.
					PlayerPrefs.SetString("LeaderboardsUsername", username);
					string hashTemp = ComputeHash(password);
					passwordHash = string.Empty;
					// ComputeHash returns dash-separated hex pairs; dropping the dashes leaves 32
					// hex characters.
					for(int i=0, size=hashTemp.Length; i<size; i++) {
						if((hashTemp[i]>='a' && hashTemp[i] <= 'z') || 
							(hashTemp[i]>='A' && hashTemp[i] <= 'Z') ||
							(hashTemp[i]>='0' && hashTemp[i] <= '9')) {
							passwordHash += hashTemp[i];
						}
					}
					PlayerPrefs.SetString("LeaderboardsPassword", passwordHash);
					ChangeLeaderboardsState(eLeaderboardsState.REGISTER_LOADING);
				}
			}
			break;
			
		case eLeaderboardsState.REGISTER_LOADING:
			DrawOutline(new Rect(300, 100, 200, 40), "Loading", levelText, Color.black, Color.white);
			
			if(registerError != string.Empty) {
				DrawOutline(new Rect(200, 160, 400, 40), registerError, levelText, Color.black, Color.white);
			}
			// OnGUI runs for several events per frame, so counting only on Repaint subtracts
			// deltaTime once per frame.
			if(errorTimer > 0.0f && Event.current.type == EventType.Repaint) {
				errorTimer -= Time.deltaTime;
				if(errorTimer <= 0.0f) {
					ChangeLeaderboardsState(eLeaderboardsState.REGISTER);
				}
			}
			break;
			
		case eLeaderboardsState.LOGIN:
			DrawOutline(new Rect(325, 80, 150, 40), "Login", levelText, Color.black, textColor);
			
			break;
			
		case eLeaderboardsState.LOGIN_LOADING:
			DrawOutline(new Rect(325, 80, 150, 40), "Loading", levelText, Color.black, Color.white);
			
			if(submitError != string.Empty) {
				DrawOutline(new Rect(200, 160, 400, 40), submitError, levelText, Color.black, Color.white);
			}
			if(errorTimer > 0.0f && Event.current.type == EventType.Repaint) {
				errorTimer -= Time.deltaTime;
				if(errorTimer <= 0.0f) {
					ChangeLeaderboardsState(eLeaderboardsState.REGISTER);
				}
			}
			break;
			
		case eLeaderboardsState.MAIN:
			ShowLeaderboardsGUI();
			break;
		}
	}
		
	/// <summary>
	/// Draws the player summary and a scroll view of rows. Only a window of rows around the current
	/// offset is drawn.
	/// </summary>
	private void ShowLeaderboardsGUI()
	{	
		DrawOutline(showLeaderboardsGUIUserRect, "User: " + username, leaderboardText, Color.black, Color.white);
		DrawOutline(showLeaderboardsScoreGUIRect, "Score: " + leaderboardScore, leaderboardText, Color.black, Color.white);
		
		// Display loading or data if loaded
		if(loadingLeaderboard == true) {
			DrawOutline(showLeaderboardsLoadingRect, "Loading", levelText, Color.black, Color.white);
		} else {
			
			if(leaderboardRank > 0) {
				DrawOutline(showLeaderboardsRankRect, "Rank: " + leaderboardRank, leaderboardText, Color.black, Color.white);
			}
			if(leaderboardError != string.Empty) {
				DrawOutline(showLeaderboardsRankRect, leaderboardError, leaderboardText, Color.black, Color.white);
			}
			
			DrawOutline(showLeaderboardsScrollInfoRank, "Rank", leaderboardText, Color.black, textColor);
			DrawOutline(showLeaderboardsScrollInfoName, "Name", leaderboardText, Color.black, textColor);
			DrawOutline(showLeaderboardsScrollInfoScore, "Score", leaderboardText, Color.black, textColor);
			
			 
			// Content height grows by 30 per row so the view can reach every row.
			showLeaderboardsScrollSizeRect.height = 30*leaderboardData.Count;
			GUI.BeginScrollView(showLeaderboardsScrollRect, leaderboardScroll, showLeaderboardsScrollSizeRect);
			
			// Example: with scroll.y 95, 95/30 gives 3, minus 1 gives first row 2, and rows 2 to
			// 13 are drawn. The extra row keeps a partly visible top row drawn.
			int firstElement = Mathf.Clamp((int)(leaderboardScroll.y/30)-1, 0, leaderboardData.Count);
			int maxElements = 12;
			int maxElement = Mathf.Clamp(firstElement + maxElements, 0, leaderboardData.Count);
			for(int i=firstElement; i < maxElement; ++i) {
				Color dataColor = Color.white;
				leaderboardEntry data = leaderboardData[i];
				if(data.rank == leaderboardRank) {
					dataColor = textColor;
				}
				
				// Row y is 30*i in content coordinates, matching the content height set above.
				showLeaderboardsScrollRankRect.y = 30*i;
				DrawOutline(showLeaderboardsScrollRankRect, string.Empty+data.rank, leaderboardText, Color.black, dataColor);
				showLeaderboardsScrollNameRect.y = 30*i;
				DrawOutline(showLeaderboardsScrollNameRect, data.name, leaderboardText, Color.black, dataColor);
				showLeaderboardsScrollScoreRect.y = 30*i;
				DrawOutline(showLeaderboardsScrollScoreRect, string.Empty+data.score, leaderboardText, Color.black, dataColor);
			}
			
			
			GUI.EndScrollView();
		}
	}
	
	/// <summary>
	/// Returns the MD5 of the UTF-8 bytes as uppercase hex pairs joined by dashes; 16 bytes give 47
	/// characters.
	/// </summary>
	public string ComputeHash(string input)
	{
		byte[] textToBytes = System.Text.UTF8Encoding.UTF8.GetBytes(input);
		
		HashAlgorithm MD5 = (new MD5CryptoServiceProvider());
		byte[] result = MD5.ComputeHash(textToBytes);
		return BitConverter.ToString(result);
	}

	/// <summary>
	/// Draws the text twice: first in outColor, shifted one unit right and down as a shadow, then
	/// in inColor at the given position.
	/// </summary>
	private void DrawOutline(  Rect position, string text, GUIStyle style, Color outColor, Color inColor) {
		
		
		var temp = style;
		// Outline with setting text-color via .normal.textColor
		style.normal.textColor = outColor; 
		position.x ++;
		position.y ++;
		GUI.Label( position, text, style);
		position.y --;
		position.x --;
		style.normal.textColor = inColor;
		GUI.Label( position, text, style);
		
		style = temp;
	}

	/// <summary>
	/// Re-reads the saved credentials on every open, which restarts the request chain.
	/// </summary>
	public void ShowLeaderboard()
	{
		OnChangeToLeaderboardsPage();
		ShowLeaderboardGUI = true;
	}
	
	public void HideLeaderboard()
	{
		ShowLeaderboardGUI = false;
	}
}
