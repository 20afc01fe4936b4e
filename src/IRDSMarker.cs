using UnityEngine;

//! Track marker named "Name_N"; markers are taken in the order of N.
public class IRDSMarker : MonoBehaviour {
    public Vector2 Fn; //! x: extra width at this marker, y: waypoints in its segment (written by the processing)
    /// <summary>
    /// With width 12, Fn.x 0.5 and offset2 (1, 2), the limits lie at 8.5 and -5.5.
    /// </summary>
    public Vector2 offset2; //! x: right offset, y: left offset
}
