/*
 * Turns the static EasyButton down and up events for the button named "CrouchButton" into a held
 * flag (GetPressed) and a press flag (GetDown). Update clears both flags once the touch count is
 * zero.
 */
using UnityEngine;

public class CrouchButton : MonoBehaviour {	
	public CrouchButton() {
	}

	bool Pressed = false;
	bool Down = false;
	bool ResetDown = false;
	
	void OnEnable()
	{		
		EasyButton.On_ButtonDown += On_ButtonDown;
		EasyButton.On_ButtonUp += On_ButtonUp;
	}
	
	void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}
	
	void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
		EasyButton.On_ButtonUp -= On_ButtonUp;
	}
	
	void Update(){
		if(ResetDown){
			ResetDown = false;
			Down = false;
		}
		
		if(EasyTouch.GetTouchCount() == 0){
			Pressed = false;
			Down = false;
		}
	}
	
	void On_ButtonDown (string buttonName)
	{
		if(buttonName == "CrouchButton"){
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp (string buttonName)
	{
		if(buttonName == "CrouchButton"){
			Pressed = false;
			Down = false;
		}
	}
	
	public bool GetPressed(){
		return Pressed;
	}

	public bool GetDown(){
		bool tmp = Down;
		// The clear is deferred: ResetDown makes the next Update reset Down, so callers polling
		// before that Update still get true.
		if(tmp){
			ResetDown = true;
		}
		return tmp;
	}
}
