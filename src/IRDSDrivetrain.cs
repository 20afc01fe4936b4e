using UnityEngine;

//! Marks a drivable car: the camera and the statistics leave a car without it out.
public class IRDSDrivetrain : MonoBehaviour {
}
