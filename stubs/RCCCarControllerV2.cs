// Stand-in for the vehicle controller package: Gameplay only switches it on and off with enabled.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour {
}
