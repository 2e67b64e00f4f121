/*
 * Turns the static EasyButton down and up events for the button named "ActivateButton" into two
 * polled flags. Pressed stays true while the button is held, and Down is read through GetDown.
 * Update clears both flags once no touches remain.
 */
using UnityEngine;

public class ActivateButton : MonoBehaviour {
	
	public ActivateButton() {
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
		if(buttonName == "ActivateButton"){
			Pressed = true;
			Down = true;
		}
	}
	
	void On_ButtonUp (string buttonName)
	{
		if(buttonName == "ActivateButton"){
			Pressed = false;
			Down = false;
		}
	}
	
	public bool GetPressed(){
		return Pressed;
	}

	public bool GetDown(){
		bool tmp = Down;
		// A true read only schedules the clear, so Down stays true until this object's next Update
		// and later reads before then also return true.
		if(tmp){
			ResetDown = true;
		}
		return tmp;
	}
}
