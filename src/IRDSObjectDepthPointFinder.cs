using UnityEngine;

//! Marks the point of a car that IRDSCarCamera looks up.
public class IRDSObjectDepthPointFinder : MonoBehaviour {
}
