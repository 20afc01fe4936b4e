using UnityEngine;

//! On the "CurrentLevelSettings" object.
public class IRDSLevelLoadVariables : MonoBehaviour {
    /// <summary>
    /// BuildScene sets "ExteriorViewFar", whose follow distance is 6.
    /// </summary>
    public string preferredCameraView = ""; //! name of the IRDSCameraPosition the camera takes when the race starts
}
