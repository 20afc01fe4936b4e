/*
 * Component whose gizmo-drawing hook is empty, so it draws nothing.
 */
using UnityEngine;

public class IRDSBackFireFinder : MonoBehaviour {
    private void OnDrawGizmos() {
    }


}
