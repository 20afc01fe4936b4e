/*
 * Checks the car's drag and anti-roll bar on a bare car from RaceExample.BuildCar, sending Start
 * and FixedUpdate by hand rather than running frames, and the Tools helpers KalmanFilter and
 * GetChildComponents.
 */
using Tools;
using UnityEngine;
using Xunit;

//! The car's drag and anti-roll bar, and the Tools.
public class CarAndToolsTests {
    [Fact]
    public void DragActsAgainstTheMotionWithTheSquareOfTheSpeed() {
        Scene.Clear();
        GameObject car = RaceExample.BuildCar("Car", "");
        // With mass 1 the speed lost in one step equals the drag force times the step.
        car.rigidbody.mass = 1;
        car.transform.rotation = Quaternion.Euler(0, 90, 0); // facing +x
        car.SendMessage("Start");
        float[] loss = new float[3];
        float[] speeds = { 10, 20, -20 };
        for (int i = 0; i < speeds.Length; i++) {
            car.rigidbody.velocity = new Vector3(speeds[i], 0, 0);
            car.SendMessage("FixedUpdate");
            Assert.Equal(0, car.rigidbody.velocity.z, 4);
            loss[i] = speeds[i] - car.rigidbody.velocity.x;
        }

        // At 10 m/s the expected loss is 0.5 × 0.5 × 1.23 × 100 × 0.02 = 0.615 m/s; 20 m/s loses
        // four times that, 2.46, and −20 m/s loses −2.46, against the motion.
        Assert.Equal(0.5f * 0.5f * 1.23f * 100 * RaceExample.Step, loss[0], 4);
        Assert.Equal(4 * loss[0], loss[1], 4);
        Assert.Equal(-loss[1], loss[2], 4);
    }

    [Fact]
    public void TheAntiRollBarPushesTheWheelsEquallyAndOppositely() {
        Scene.Clear();
        IRDSAntiRollBar antiRollBar = RaceExample.BuildCar("Car", "").GetComponent<IRDSAntiRollBar>();
        antiRollBar.leftWheel.dg = 0.3f;
        antiRollBar.rightWheel.dg = 0.1f;

        antiRollBar.gameObject.SendMessage("Start");
        antiRollBar.gameObject.SendMessage("FixedUpdate");

        // The compressions differ by 0.3 − 0.1 = 0.2, and the expected forces are +200 on the left
        // wheel and −200 on the right.
        Assert.Equal(200, antiRollBar.leftWheel.de, 3);
        Assert.Equal(-200, antiRollBar.rightWheel.de, 3);
    }

    [Fact]
    public void TheKalmanFilterConvergesOnAConstantSpeedAndFollowsAnAcceleratingOne() {
        KalmanFilter filter = new KalmanFilter();
        float estimate = 0;
        // 200 steps of 0.02 s, 4 s, at a constant 20 with no acceleration must settle to 20 at one
        // decimal.
        for (int i = 0; i < 200; i++)
            estimate = filter.Update(20, 0, 0.02f);
        Assert.Equal(20, estimate, 1);

        // With acceleration 3 the measured speed rises by 3 × 200 × 0.02 = 12, so the estimate
        // must reach 32.
        for (int i = 1; i <= 200; i++)
            estimate = filter.Update(20 + 3 * i * 0.02f, 3, 0.02f);
        Assert.Equal(32, estimate, 1);

        filter = new KalmanFilter();
        // Alternating 19.9 and 20.1 is ±0.1 noise on a steady speed; the innovation must stay
        // within ±1.
        for (int i = 0; i < 400; i++)
            filter.Update(i % 2 == 0 ? 19.9f : 20.1f, 0, 0.02f);
        Assert.InRange(filter.GetInnovation(), -1, 1); // the bias stays calm under the speed's noise
    }

    [Fact]
    public void GetChildComponentsFindsEveryComponentUnderTheRootRootFirst() {
        Scene.Clear();
        GameObject car = RaceExample.BuildCar("Car", "");
        IRDSWheel own = car.AddComponent<IRDSWheel>();
        GameObject nested = new GameObject("Nested");
        nested.transform.parent = car.GetComponent<IRDSAntiRollBar>().rightWheel.transform;
        IRDSWheel nestedWheel = nested.AddComponent<IRDSWheel>();
        IRDSAntiRollBar antiRollBar = car.GetComponent<IRDSAntiRollBar>();

        // Root first: the wheel on the car itself, the two wheels in child order, then the one
        // nested under the right wheel; a leaf with no match gives an empty result.
        IRDSWheel[] expected = { own, antiRollBar.leftWheel, antiRollBar.rightWheel, nestedWheel };
        Assert.Equal(expected, car.transform.GetChildComponents<IRDSWheel>());
        Assert.Equal(expected, car.GetChildComponents<IRDSWheel>());
        Assert.Empty(nested.GetChildComponents<IRDSAntiRollBar>());
    }
}
