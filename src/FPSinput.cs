using UnityEngine;
using ArabicSupport;
using System.Linq;
using BadWordFilter;

/// <summary>
/// Turns movement, jump, run and crouch input into commands on the FPScontroller each frame;
/// requires that component on the same object.
/// </summary>
public class FPSinput : MonoBehaviour
{
    FPScontroller motor;

    public FPSinput()
    {
    }

    public void Awake()
    {
        this.motor = (FPScontroller)this.GetComponent(typeof(FPScontroller));
    }

    // Update is called once per frame
    public void LateUpdate()
    {
        // Get the input vector from kayboard or analog stick
        Vector3 directionVector = new Vector3(GameInput.GetMoveAxisHorizontal(), 0, GameInput.GetMoveAxisVertical());
        // Zero input is skipped, since dividing by a zero length would yield NaN.
        if (directionVector != Vector3.zero)
        {
            // Get the length of the directon vector and then normalize it
            // Dividing by the length is cheaper than normalizing when we already have the length anyway

            float directionLength = directionVector.magnitude;
            directionVector /= directionLength;

            // Make sure the length is no bigger than 1
            directionLength = Mathf.Min(1.0f, directionLength);

            // Make the input vector more sensitive towards the extremes and less sensitive in the middle
            // This makes it easier to control slow speeds when using analog sticks
            directionLength = directionLength * directionLength;

            // Multiply the normalized direction vector by the modified length
            directionVector = directionVector * directionLength;
        }

        // Apply the direction to the CharacterMotor
        motor.inputMoveDirection = transform.rotation * directionVector;
        motor.inputJump = GameInput.GetButtonJump();

        motor.inputRun = GameInput.GetRunInput();

        // While crouched, the crouch button is read; otherwise the stand-up button.
        motor.inputCrouch = (motor.crouch) ? GameInput.GetCrouchDown() : GameInput.GetStandupDown();

        // Prone is never requested from this input.
        motor.inputProne = false;
    }
}
