/*
 * Turns the static EasyButton down and up events for the button named "ChangeLeftButton" into a
 * held flag (GetPressed) and a press flag (GetDown). Update clears both flags when no touches
 * remain.
 */
using UnityEngine;

public class ChangeLeftButton : MonoBehaviour {	
	public ChangeLeftButton() {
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
		if(buttonName == "ChangeLeftButton"){
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp (string buttonName)
	{
		if(buttonName == "ChangeLeftButton"){
			Pressed = false;
			Down = false;
		}
	}
	
	public bool GetPressed(){
		return Pressed;
	}

	public bool GetDown(){
		bool tmp = Down;
		// Reading true sets ResetDown, and the next Update clears Down, so repeated reads before
		// that Update all return true.
		if(tmp){
			ResetDown = true;
		}
		return tmp;
	}
}
