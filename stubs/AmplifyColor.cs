// Stand-in for Amplify Color: the colour grading effect, of which only enabled is used.
using UnityEngine;

public class AmplifyColorEffect : MonoBehaviour
{
}
