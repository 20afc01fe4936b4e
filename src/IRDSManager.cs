using UnityEngine;

//! Holds the waypoint containers that IRDSWPManager generates.
public class IRDSManager : MonoBehaviour {
    /// <summary>
    /// The example's 12 puts each limit 6 m from the centre.
    /// </summary>
    public float Ff; //! track width
}
