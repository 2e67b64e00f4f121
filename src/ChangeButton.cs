/*
 * Turns the static EasyButton down and up events for the button named "ChangeButton" into a held
 * flag (GetPressed) and a press flag (GetDown). Update clears both flags when the touch count
 * reaches zero.
 */
using UnityEngine;

public class ChangeButton : MonoBehaviour {
	
	public ChangeButton() {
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
		if(buttonName == "ChangeButton"){
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp (string buttonName)
	{
		if(buttonName == "ChangeButton"){
			Pressed = false;
			Down = false;
		}
	}
	
	public bool GetPressed(){
		return Pressed;
	}

	public bool GetDown(){
		bool tmp = Down;
		// Down is not cleared here; ResetDown makes the next Update clear it, so every GetDown
		// call until then also sees true.
		if(tmp){
			ResetDown = true;
		}
		return tmp;
	}
}
