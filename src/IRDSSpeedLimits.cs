using UnityEngine;

//! On each generated waypoint.
public class IRDSSpeedLimits : MonoBehaviour {
    public float Hj; //! hill radius, kept per racing line waypoint
    public int HK; //! index of the marker segment
    public int Hk; //! index within that segment
}
