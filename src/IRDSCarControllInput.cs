using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour {
    public bool aB; //! the camera starts on this car; the minimap marks it with the pit stop texture
    public bool carPilot; //! the player drives this car
    public bool goPits; //! the car is heading for the pits

    public IRDSDrivetrain GetDrivetrain() {
        return GetComponent<IRDSDrivetrain>();
    }

    public bool GetCarPilot() {
        return carPilot;
    }

    public bool GetGoPits() {
        return goPits;
    }
}
