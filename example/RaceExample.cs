// The start of the IRDS scripts outside Unity. It does the engine's and the scene's part, and no more:
// builds a race scene in code, processes the track as Unity's editor does when the IRDSManager object
// is selected, then plays frames at a fixed step through GameObject.SendMessage, drives the cars as
// their drivers would, and prints what the scripts computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class RaceExample {
    /// <summary>
    /// Frames advance by this fixed step, 50 to a simulated second, so "frame % 50 == 0" in Main
    /// prints once a second.
    /// </summary>
    public const float Step = 0.02f;
    public static readonly string[] Colours = { "Red", "Green", "Blue" };
    public static readonly string[] Drivers = { "Alice", "Bruno", "Chen" };
    /// <summary>
    /// Speeds in m/s, in the order of Drivers. Chen is the fastest and starts at the back, which
    /// the race tests rely on to see him overtake.
    /// </summary>
    public static readonly float[] Speeds = { 30, 34, 38 };
    /// <summary>
    /// The racing line waypoint each car starts on, in the order of Drivers. BuildScene also uses
    /// Grid[i] + 1, so every entry must stay below the waypoint count less one.
    /// </summary>
    public static readonly int[] Grid = { 14, 8, 2 };

    //! A closed loop: the start straight north, a wide right bend, a left kink, right bends, the back
    //! straight south over a rise, a tight right bend, the straight west and a right bend back to the start.
    public static readonly Vector3[] TrackMarkers = {
        new Vector3(0, 0, 0), new Vector3(0, 0, 50), new Vector3(0, 0, 100), new Vector3(0, 0, 150),
        new Vector3(15, 0, 195), new Vector3(55, 0, 220), new Vector3(90, 0, 255), new Vector3(140, 0, 265),
        new Vector3(190, 0, 250), new Vector3(225, 0, 215), new Vector3(240, 0, 170), new Vector3(240, 0, 120),
        new Vector3(240, 4, 70), new Vector3(240, 8, 20), new Vector3(240, 4, -30), new Vector3(240, 0, -80),
        new Vector3(225, 0, -110), new Vector3(195, 0, -120), new Vector3(140, 0, -120), new Vector3(80, 0, -120),
        new Vector3(30, 0, -120), new Vector3(5, 0, -100), new Vector3(0, 0, -50)
    };
    /// <summary>
    /// The pit markers run 12 m left of the start straight (x = -12 against x = 0), from z 10 to z
    /// 130.
    /// </summary>
    public static readonly Vector3[] PitMarkers = {
        new Vector3(-12, 0, 10), new Vector3(-12, 0, 50), new Vector3(-12, 0, 90), new Vector3(-12, 0, 130)
    };

    //! The track: IRDSManager and IRDSWPManager with their marker roots.
    public static IRDSWPManager BuildTrack(int segmentCount) {
        GameObject managerObject = new GameObject("IRDSManager");
        // A width of 12 puts each track limit 6 m from the centre, which TrackTests checks.
        managerObject.AddComponent<IRDSManager>().Ff = 12;
        IRDSWPManager manager = managerObject.AddComponent<IRDSWPManager>();
        manager.ExtraRoots = new Transform[0];
        manager.CenterMarkerRoot = MarkerRoot("CenterMarkers", TrackMarkers);
        // The racing line markers reuse the centre positions, so the racing line passes through
        // every track marker.
        manager.RacingLineMarkerRoot = MarkerRoot("RacingLineMarkers", TrackMarkers);
        manager.PitMarkerRoot = MarkerRoot("PitMarkers", PitMarkers);
        manager.BoundaryRoot = new GameObject("Boundary");
        manager.BoundaryLeftRoot = new GameObject("BoundaryLeft");
        manager.AuxiliaryRoot = new GameObject("Auxiliary");
        // The processing makes exactly this many racing line waypoints.
        manager.SegmentCount = segmentCount;
        manager.processAllData = true;
        manager.ApplyBanking = true;
        manager.HasPitLane = true;
        manager.WaypointMesh = new Mesh();
        manager.WaypointMaterial = new Material(Shader.Find("Diffuse"));
        return manager;
    }

    static GameObject MarkerRoot(string name, Vector3[] positions) {
        GameObject root = new GameObject(name);
        for (int i = 0; i < positions.Length; i++) {
            // The number after "Marker_" sets the order, not the child order, as TrackTests shows
            // by reversing the children.
            GameObject marker = new GameObject("Marker_" + i);
            marker.AddComponent<IRDSMarker>();
            marker.transform.position = positions[i];
            // The parent is set after the world position. Reparenting keeps the world position, so
            // the marker stays at positions[i].
            marker.transform.parent = root.transform;
        }
        return root;
    }

    //! A car with its driver, drivetrain, body, drag, anti-roll bar, depth point and camera positions.
    public static GameObject BuildCar(string name, string driver) {
        GameObject car = new GameObject(name);
        car.AddComponent<IRDSCarControllInput>();
        car.AddComponent<IRDSCarControllerAI>().al = driver;
        car.AddComponent<IRDSDrivetrain>();
        car.AddComponent<Rigidbody>().mass = 1200;
        car.AddComponent<IRDSAerodynamicResistance>();
        IRDSAntiRollBar antiRollBar = car.AddComponent<IRDSAntiRollBar>();
        antiRollBar.leftWheel = Child(car, "WheelFL", new Vector3(-0.8f, 0.3f, 1.3f)).AddComponent<IRDSWheel>();
        antiRollBar.rightWheel = Child(car, "WheelFR", new Vector3(0.8f, 0.3f, 1.3f)).AddComponent<IRDSWheel>();
        Child(car, "DepthPoint", new Vector3(0, 0.3f, 1.3f)).AddComponent<IRDSObjectDepthPointFinder>();
        // ExteriorViewFar is the preferred view in BuildScene. Its follow distance of 6 is what
        // the camera takes after the key; Hood and Driver use 0 and put the camera on the view
        // itself.
        CameraPosition(car, "ExteriorViewFar", new Vector3(0, 2, -6), 6);
        CameraPosition(car, "Hood", new Vector3(0, 1.2f, 0.8f), 0);
        CameraPosition(car, "Driver", new Vector3(-0.4f, 1.1f, -0.2f), 0);
        return car;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition) {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    static void CameraPosition(GameObject car, string name, Vector3 localPosition, float followDistance) {
        IRDSCameraPosition position = Child(car, name, localPosition).AddComponent<IRDSCameraPosition>();
        position.followDistance = followDistance;
        position.heightOffset = 2;
        position.heightDamping = 3;
        position.rotationDamping = 3;
    }

    //! The camera, the level settings, the road camera points and the statistics with their HUD.
    static void BuildRaceObjects(string preferredCameraView, int laps) {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<IRDSCarCamera>().HintText = new GameObject("HintText").AddComponent<GUIText>();
        new GameObject("CurrentLevelSettings").AddComponent<IRDSLevelLoadVariables>().preferredCameraView = preferredCameraView;
        GameObject roadCamera = new GameObject("RoadCamera_Pos");
        // The road camera moves to whichever of these points is nearest its target.
        foreach (Vector3 point in new[] { new Vector3(-20, 5, 60), new Vector3(100, 5, 230), new Vector3(260, 10, 100), new Vector3(120, 5, -70) })
            Child(roadCamera, "RoadPoint", point);
        IRDSStatistics stats = new GameObject("Statistics").AddComponent<IRDSStatistics>();
        stats.minimapTexture = new GameObject("Minimap").AddComponent<GUITexture>();
        stats.positionCounter = new GameObject("PositionCounter").AddComponent<GUIText>();
        stats.positionLabel = new GameObject("PositionLabel").AddComponent<GUIText>();
        stats.lapCounter = new GameObject("LapCounter").AddComponent<GUIText>();
        stats.lapLabel = new GameObject("LapLabel").AddComponent<GUIText>();
        stats.lapTimeText = new GameObject("LapTime").AddComponent<GUIText>();
        stats.newLabels = new IRDSStatistics.IRDSLabels[0];
        stats.newTextures = new IRDSStatistics.IRDSTextures[0];
        stats.terrainSize = new Vector2(300, 300);
        stats.defaultTotalLaps = laps;
    }

    //! The race scene: the track processed as the editor does, three cars on the grid
    //! (the first one has aB, the last one is the player's), the camera and the statistics.
    public static GameObject[] BuildScene(int segmentCount, int laps) {
        IRDSWPManager manager = BuildTrack(segmentCount);
        GameObject[] cars = new GameObject[Drivers.Length];
        for (int i = 0; i < cars.Length; i++)
            cars[i] = BuildCar("Car" + Colours[i], Drivers[i]);
        // After the key, the camera follows the car with aB; here that is Alice's.
        cars[0].GetComponent<IRDSCarControllInput>().aB = true;
        // The player's car, which ChangeToPlayerCar returns to.
        cars[cars.Length - 1].GetComponent<IRDSCarControllInput>().carPilot = true;
        BuildRaceObjects("ExteriorViewFar", laps);
        manager.WaypointsPending = true;
        manager.ProcessTrackData();
        for (int i = 0; i < cars.Length; i++) {
            // The cars are placed only after ProcessTrackData, because RacingLineWaypoints is
            // built there.
            cars[i].transform.position = IRDSWPManager.RacingLineWaypoints[Grid[i]].position;
            cars[i].transform.LookAt(IRDSWPManager.RacingLineWaypoints[Grid[i] + 1]);
        }
        return cars;
    }

    //! The engine's call of a message on every object.
    public static void Send(string message) {
        // The array is taken before the loop, so objects created while the message runs don't
        // receive it in this pass.
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
            go.SendMessage(message);
    }

    //! One frame at the fixed step: once the race is on, the drivers' part and the wheels' compression;
    //! then the engine's: FixedUpdate, the physics step, Update and LateUpdate.
    public static void Frame(GameObject[] cars, int[] targets) {
        Time.time += Step;
        Time.deltaTime = Step;
        // Cars are driven only once the race is on. Before that their velocity is never set, so
        // the integration below leaves them in place.
        for (int i = 0; i < cars.Length && IRDSStatistics.GetCanRace(); i++) {
            Vector3 before = cars[i].rigidbody.velocity;
            targets[i] = Drive(cars[i], targets[i], Speeds[i]);
            // Lateral acceleration is the change of velocity along the car's right, divided by the
            // step. For example, 0.1 m/s sideways in one step is 5 m/s², giving compressions of
            // 0.1 ± 0.01, so a right turn compresses the left wheel more.
            float lateral = Vector3.Dot(cars[i].rigidbody.velocity - before, cars[i].transform.right) / Step;
            IRDSAntiRollBar antiRollBar = cars[i].GetComponent<IRDSAntiRollBar>();
            antiRollBar.leftWheel.dg = 0.1f + lateral * 0.002f;
            antiRollBar.rightWheel.dg = 0.1f - lateral * 0.002f;
        }
        // The order follows the engine's frame: FixedUpdate (drag and anti-roll), then the
        // position step, then Update and LateUpdate, so LateUpdate sees the moved cars.
        Send("FixedUpdate");
        foreach (Rigidbody body in Object.FindObjectsOfType(typeof(Rigidbody)))
            body.transform.position += body.velocity * Step;
        Send("Update");
        Send("LateUpdate");
    }

    //! The driver: the velocity towards the next racing line waypoint at the car's speed.
    static int Drive(GameObject car, int target, float speed) {
        List<Transform> line = IRDSWPManager.RacingLineWaypoints;
        // Skips waypoints within 4 m and wraps at the end of the line, so laps continue. At 38 m/s
        // a car moves 0.76 m per step, well inside that radius.
        while ((line[target].position - car.transform.position).magnitude < 4)
            target = (target + 1) % line.Count;
        car.transform.LookAt(line[target]);
        // The velocity is overwritten every frame, so each car keeps its set speed whatever
        // FixedUpdate did to it.
        car.rigidbody.velocity = (line[target].position - car.transform.position).normalized * speed;
        return target;
    }

    static void Main() {
        Application.isPlaying = true;
        Screen.width = 1280;
        Screen.height = 720;
        GameObject[] cars = BuildScene(400, 2);
        GameObject player = cars[cars.Length - 1];
        IRDSWPManager manager = (IRDSWPManager)Object.FindObjectOfType(typeof(IRDSWPManager));
        IRDSStatistics stats = (IRDSStatistics)Object.FindObjectOfType(typeof(IRDSStatistics));
        IRDSCarCamera carCamera = (IRDSCarCamera)Object.FindObjectOfType(typeof(IRDSCarCamera));

        // The editor's part, done by BuildScene: what the processing made
        List<Transform> line = IRDSWPManager.RacingLineWaypoints;
        Console.WriteLine("Track processed: {0} racing line, {1} right and {2} left limit, {3} pit waypoints",
                          line.Count, IRDSWPManager.RightLimitWaypoints.Count, IRDSWPManager.LeftLimitWaypoints.Count, IRDSWPManager.PitLineWaypoints.Count);
        Console.WriteLine("Tags: {0} LFT, {1} RGT, {2} STR; pit line from waypoint {3} to {4}; lap length {5:F1} m; processed: {6}",
                          line.Count(w => w.tag == "LFT"), line.Count(w => w.tag == "RGT"), line.Count(w => w.tag == "STR"),
                          manager.PitStartWaypoint, manager.PitEndWaypoint, manager.SegmentDistanceFromStart1.Last(), !manager.dataNotProcessed);
        manager.ShowWaypoints = true;
        manager.gameObject.SendMessage("OnDrawGizmos");
        // Every transform under a root gets a renderer, the root included, so [0] is the root's
        // and [1] the first marker's.
        MeshRenderer markerRenderer = manager.CenterMarkerRoot.GetComponentsInChildren<MeshRenderer>()[1];
        Console.WriteLine("Scene view: waypoint markers shown: {0}", markerRenderer.enabled && markerRenderer.material == manager.WaypointMaterial);

        // Play
        Send("Awake");
        Send("Start");
        // A copy, because Drive advances the targets and Grid must stay as the start positions.
        int[] targets = (int[])Grid.Clone();
        // A player's keys during the race, one a second from its tenth second on
        (string name, System.Action press)[] keys = {
            ("changeView", () => carCamera.changeView()), ("changeTarget", carCamera.changeTarget),
            ("changeTargetbyPosition", carCamera.changeTargetbyPosition),
            ("changeTargetbyPositionBackwards", carCamera.changeTargetbyPositionBackwards),
            ("ChangeToPlayerCar", carCamera.ChangeToPlayerCar), ("ActivateRoadCamera", carCamera.ActivateRoadCamera),
            (null, null), ("DeactivateRoadCamera", carCamera.DeactivateRoadCamera)
        };
        int frame = 0;
        while (!cars.All(c => c.GetComponent<IRDSCarControllerAI>().GetEndRace())) {
            // A key held only in frame 150, 3 s in, ends the fly-over.
            Input.anyKey = frame == 150;
            Frame(cars, targets);
            frame++;
            if (frame % 50 == 0) {
                Console.WriteLine("t={0,5:F1} {1,-6} pos {2} lap {3} {4} | {5} | {6} {7:F2} m/s, anti-roll {8:F1} N | camera on {9} fov {10:F0}",
                                  Time.time, carCamera.HintText.enabled ? carCamera.HintText.text : "", stats.positionCounter.text, stats.lapCounter.text,
                                  stats.lapTimeText.text, string.Join("  ", RankingTexts()), player.name, player.rigidbody.velocity.magnitude,
                                  player.GetComponent<IRDSAntiRollBar>().leftWheel.de, Describe(carCamera.Target), carCamera.GetComponent<Camera>().fieldOfView);
            }
            // Whole seconds since the race start, less 10. For example, 12.4 s gives 2,
            // "changeTargetbyPosition".
            int key = (int)(Time.time - IRDSStatistics.raceStartTime) - 10;
            // Offsetting by 25 frames from the prints gives one press per second. The null entry
            // is a second with no key.
            if (frame % 50 == 25 && IRDSStatistics.GetCanRace() && key >= 0 && key < keys.Length && keys[key].press != null) {
                keys[key].press();
                Console.WriteLine("  {0} -> {1}, follow distance {2}", keys[key].name, Describe(carCamera.Target), carCamera.FollowDistance);
            }
        }
        // The tests likewise read the ranking 15 frames after a change.
        for (int i = 0; i < 15; i++)
            Frame(cars, targets);
        Console.WriteLine("Final standings:");
        foreach (string entry in RankingTexts())
            Console.WriteLine("  " + entry);
        Console.WriteLine("Followed car's total time: " + stats.GetCurrentCarTotalTimeString());
    }

    //! The ranking: the texts of the statistics' "Driver#" objects.
    public static string[] RankingTexts() {
        // GameObject.Find returns null when no Driver#i object exists, so a removed car's label
        // makes this throw.
        return Enumerable.Range(0, Drivers.Length).Select(i => GameObject.Find("Driver#" + i).guiText.text).ToArray();
    }

    /// <summary>
    /// A car's own transform is shown as its name, a view as "car/view".
    /// </summary>
    static string Describe(Transform target) { return target.root == target ? target.name : target.root.name + "/" + target.name; }
}
