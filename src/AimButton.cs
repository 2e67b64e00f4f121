/*
 * Sets a flag when the EasyButton named "AimButton" goes down. GetPressed returns the flag and
 * clears it, so each press is reported once, and Update drops an unread press once no touches
 * remain.
 */
using UnityEngine;

public class AimButton : MonoBehaviour {

	bool Pressed = false;

	public AimButton() {
	}

	void OnEnable()
	{		
		EasyButton.On_ButtonDown += On_ButtonDown;
	}
	
	void OnDisable()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
	}
	
	void OnDestroy()
	{
		EasyButton.On_ButtonDown -= On_ButtonDown;
	}

	void Update(){
		if(EasyTouch.GetTouchCount() == 0){
			Pressed = false;
		}
	}
	
	void On_ButtonDown (string buttonName)
	{
		if(buttonName == "AimButton"){
			Pressed = true;
		}
	}
	
	public bool GetPressed(){
		bool tmpPressed = Pressed;
		Pressed = false;
		return tmpPressed;
	}
}
