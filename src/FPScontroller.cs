using UnityEngine;

/// <summary>
/// Character motor driven by FPSinput: each frame it moves by inputMoveDirection at the walk or
/// run speed and toggles crouch when asked. No physics.
/// </summary>
public class FPScontroller : MonoBehaviour
{
	public float walkSpeed = 4f;
	public float runSpeed = 8f;

	[System.NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;
	[System.NonSerialized]
	public bool inputJump;
	[System.NonSerialized]
	public bool inputRun;
	[System.NonSerialized]
	public bool inputCrouch;
	[System.NonSerialized]
	public bool inputProne;
	[System.NonSerialized]
	public bool crouch;

	void Update()
	{
		transform.position = transform.position + inputMoveDirection * ((inputRun ? runSpeed : walkSpeed) * Time.deltaTime);
		if (inputCrouch)
			crouch = !crouch;
	}
}
