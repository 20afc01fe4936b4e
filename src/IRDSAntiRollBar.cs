/*
 * Each physics step, writes equal and opposite de values into two wheels, scaled by the difference
 * of their dg values and stiffness.
 */
using UnityEngine;

public class IRDSAntiRollBar : MonoBehaviour {
    public IRDSWheel leftWheel, rightWheel;
    public float stiffness = 1000;

    public float GetCoefficient() {
        return stiffness;
    }


    public void SetCoefficient(float Value) {
        stiffness = Value;
    }

    private void FixedUpdate() {
        float force = (leftWheel.dg - rightWheel.dg) * stiffness;
        leftWheel.de = force;
        rightWheel.de = -force;
    }
}
