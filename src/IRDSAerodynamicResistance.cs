/*
 * Each physics step, pushes the rigidbody along its forward axis against its motion, with a force
 * growing with squared speed; a private routine measures car size by briefly zeroing the
 * transform.
 */
using UnityEngine;

public class IRDSAerodynamicResistance : MonoBehaviour {
    /// <summary>
    /// Only the z component is read by the force calculation.
    /// </summary>
    public Vector3 dragCoefficients = new Vector3(3.0f, 4.0f, 0.5f);
    private float carLength;
    private float carWidth;
    private float carHeight;
    private Transform cachedTransform;

    public Vector3 GetCoefficients() {
        return dragCoefficients;
    }


    public void SetCoefficients(Vector3 Value) {
        dragCoefficients = Value;
    }

    private void Start() {
        cachedTransform = transform;
    }

    private void FixedUpdate() {
        // No force is added while time scale is zero.
        if (Time.timeScale != 0.0F) {
            Vector3 local = cachedTransform.InverseTransformDirection(rigidbody.velocity);
            // Squared speed counts sideways and vertical velocity too; for example, 10 m/s forward
            // with z 0.5 gives 0.5*0.5*1.23*100 = 30.75 toward the rear.
            Vector3 force = cachedTransform.forward * -Mathf.Sign(local.z) *
                            .5f * dragCoefficients.z * 1.23f * local.sqrMagnitude;

            rigidbody.AddForce(force);
        }
    }

    private void carSize() {
        Bounds bounds;
        Quaternion localRotate = cachedTransform.rotation;
        Vector3 localPosition = cachedTransform.position;
        // Zeroing the pose aligns world bounds with the car's axes so size.z is length; the pose
        // is restored afterward.
        cachedTransform.rotation = Quaternion.Euler(Vector3.zero);
        cachedTransform.position = Vector3.zero;

        bounds = new Bounds(cachedTransform.position, Vector3.zero);
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer renderer in renderers) {
            if (renderer.material.shader.name != "AngryBots/FX/Multiply")
                bounds.Encapsulate(renderer.bounds);
        }

        carLength = bounds.size.z; //length
        carWidth = bounds.size.x; //width
        carHeight = bounds.size.y; //height
        cachedTransform.rotation = localRotate;
        cachedTransform.position = localPosition;
    }
}
