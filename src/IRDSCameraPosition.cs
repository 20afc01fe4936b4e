/*
 * Holds camera follow settings as public fields, with no behavior.
 */
using UnityEngine;

public class IRDSCameraPosition : MonoBehaviour {
    public float heightOffset;
    public float heightDamping;
    public float rotationDamping;
    public float followDistance;
}
