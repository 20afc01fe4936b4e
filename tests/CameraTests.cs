/*
 * Checks IRDSCarCamera in the RaceExample race: the fly-over before the first key, the follow
 * view, cycling a car's camera positions, changing the followed car and the road camera. Each test
 * rebuilds the scene, sometimes altering the cars first, then runs frames or presses keys and
 * reads the camera's Target, FollowDistance and field of view.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class CameraTests {
    /// <summary>
    /// Looked up on each access rather than cached, because every test rebuilds the scene.
    /// </summary>
    static IRDSCarCamera Camera { get { return Scene.Find<IRDSCarCamera>(); } }

    /// <summary>
    /// Finds a camera position by the object name RaceExample.CameraPosition gave it; First throws
    /// if the car has none of that name.
    /// </summary>
    static Transform View(Transform car, string name) {
        return car.GetComponentsInChildren<IRDSCameraPosition>().First(p => p.name == name).transform;
    }

    [Fact]
    public void TheCameraFliesOverTheTrackUntilAKeyThenFollowsTheCarWithAB() {
        Scene.Race(1, cars => {
            cars[0].GetComponent<IRDSCarControllInput>().aB = false;
            cars[1].GetComponent<IRDSCarControllInput>().aB = true;
        });
        // Before any key the target is a fly-over transform starting on racing line waypoint 0;
        // after 100 frames, 2 s, it is still the target but more than 10 m away.
        Transform flyer = Camera.Target;
        Assert.Equal(IRDSWPManager.RacingLineWaypoints[0].position, flyer.position);
        Scene.Frames(100);
        Assert.Same(flyer, Camera.Target);
        Assert.True(Vector3.Distance(flyer.position, IRDSWPManager.RacingLineWaypoints[0].position) > 10);

        Scene.PressKey();
        Assert.False(IRDSCarCamera.ShowInitialView);
        Assert.Same(Scene.Cars[1].transform, Camera.Target); // in the preferred view, "ExteriorViewFar"
        Assert.Same(Scene.Driver(1), IRDSStatistics.GetCurrentCar());
        // ExteriorViewFar follows at 6, so one frame later the camera is 6 m from the car on the
        // ground plane (x and z), to 3 decimals.
        Assert.Equal(6, Camera.FollowDistance);
        Scene.Frames(1);
        Vector3 behind = Scene.Cars[1].transform.position - Camera.transform.position;
        Assert.Equal(6, Vector2.Distance(new Vector2(behind.x, behind.z), Vector2.zero), 3);
    }

    [Fact]
    public void ChangeViewCyclesTheCarsCameraPositions() {
        Scene.Race(1);
        Scene.Frames(10);
        Scene.PressKey();
        Transform car = Scene.Cars[0].transform;

        // Hood and Driver follow at 0, which puts the camera exactly on the view; the third change
        // returns to the car itself at distance 6.
        Assert.Same(View(car, "Hood"), Camera.changeView());
        Assert.Equal(0, Camera.FollowDistance);
        Scene.Frames(1);
        Assert.Equal(View(car, "Hood").position, Camera.transform.position);
        Assert.Equal(50, Camera.camera.fieldOfView);

        Assert.Same(View(car, "Driver"), Camera.changeView());
        Assert.Same(car, Camera.changeView());
        Assert.Equal(6, Camera.FollowDistance);
    }

    [Fact]
    public void ChangingTheTargetReachesTheNextTheNextPlacedAndThePlayersCar() {
        Scene.Race(1);
        Scene.StartRace();
        Scene.Frames(15);

        // Grid waypoints 14, 8 and 2 rank Alice, Bruno and Chen on the first lap, so from Bruno
        // the next by position is Chen, the last car, which is also the one with carPilot.
        Camera.changeTarget(); // in the exterior view, the car itself
        Assert.Same(Scene.Cars[1].transform, Camera.Target);
        Assert.Same(Scene.Driver(1), IRDSStatistics.GetCurrentCar());
        Scene.Frames(1);
        Camera.changeTargetbyPosition(); // Bruno is second, Chen third
        Assert.Same(Scene.Cars[2].transform, Camera.Target);
        Camera.changeTarget();
        Camera.ChangeToPlayerCar();
        Assert.Same(Scene.Cars[2].transform, Camera.Target);
        Assert.Same(Scene.Driver(2), IRDSStatistics.GetCurrentCar());
    }

    [Fact]
    public void TheCameraPassesOverACarWithoutViewsAndKeepsAViewWhenTheWidestCarLeaves() {
        Scene.Race(1, cars => {
            foreach (IRDSCameraPosition view in cars[1].GetComponentsInChildren<IRDSCameraPosition>())
                Object.DestroyImmediate(view);
        });
        Scene.StartRace();
        // The 5 s limit makes a changeTarget that never returns fail the test instead of stalling
        // it; Target.root is compared because the target may be one of Chen's views.
        Assert.True(Task.Run(Camera.changeTarget).Wait(5000), "changeTarget hangs");
        Assert.Same(Scene.Cars[2].transform, Camera.Target.root);
        Assert.Same(Scene.Driver(2), IRDSStatistics.GetCurrentCar());

        // Dana's car gets a fourth view, "Roof"; with the camera on it, removing her car must
        // leave the camera on car 0's own transform.
        GameObject wide = RaceExample.BuildCar("CarWhite", "Dana");
        GameObject roof = new GameObject("Roof");
        roof.transform.parent = wide.transform;
        roof.AddComponent<IRDSCameraPosition>();
        IRDSCarControllInput wideInput = wide.GetComponent<IRDSCarControllInput>();
        Camera.AddOpponent(wideInput);
        Camera.changeTarget(wideInput.GetInstanceID());
        while (Camera.Target != roof.transform)
            Camera.changeView();
        Assert.True(Camera.RemoveOpponent(wideInput));
        Assert.Same(Scene.Cars[0].transform, Camera.Target);
    }

    [Fact]
    public void TheRoadCameraTakesTheNearestRoadPointAndZoomsByDistance() {
        Scene.Race(1);
        Scene.StartRace();
        Camera.ActivateRoadCamera();
        Transform target = Camera.Target;
        // Skip(1) drops RoadCamera_Pos itself, which GetComponentsInChildren lists before its
        // children.
        Vector3[] roadPoints = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
        Scene.Until(() => Vector3.Distance(target.position, roadPoints[1]) < Vector3.Distance(target.position, roadPoints[0]));

        Vector3 nearest = roadPoints.OrderBy(p => Vector3.Distance(p, target.position)).First();
        Assert.Equal(roadPoints[1], nearest);
        Assert.Equal(nearest, Camera.transform.position);
        float distance = Vector3.Distance(nearest, target.position);
        // The field of view falls linearly from 25 at the point to 5 at 100 m or more: at 50 m it
        // is 5 + 20 × 0.5 = 15.
        Assert.Equal(5 + 20 * (1 - Mathf.Clamp01(distance / 100)), Camera.camera.fieldOfView, 3);
        Assert.True(Vector3.Dot(Camera.transform.forward, (target.position - nearest).normalized) > 0.999f);
    }
}
