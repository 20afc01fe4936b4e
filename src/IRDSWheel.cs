using UnityEngine;

/// <summary>
/// RaceExample.Frame writes dg each racing frame; the anti-roll bar writes de.
/// </summary>
public class IRDSWheel : MonoBehaviour {
    public float dg; //! suspension compression
    public float de; //! anti-roll force on this wheel
}
