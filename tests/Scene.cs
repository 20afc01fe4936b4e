using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//! The engine's part for the tests: an empty scene at time zero, the example's track and race scene, and frames.
static class Scene {
    /// <summary>
    /// 230 waypoints over 23 markers gives 10 per marker, which TrackTests relies on.
    /// </summary>
    public const int Segments = 230;
    public static GameObject[] Cars;
    static int[] targets;

    public static void Clear() {
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
            Object.DestroyImmediate(go);
        Time.time = 0;
        Time.deltaTime = RaceExample.Step;
        Input.anyKey = false;
        Application.isPlaying = true;
        // Statics outlive the destroyed objects, so they are reset here. The assembly attribute
        // makes tests run one at a time because they share these.
        IRDSCarCamera.ShowInitialView = true;
        IRDSStatistics.currentCar = null;
    }

    //! The example's track, processed as the editor does.
    public static IRDSWPManager Track(Action<IRDSWPManager> setUp = null) {
        Clear();
        IRDSWPManager manager = RaceExample.BuildTrack(Segments);
        if (setUp != null)
            setUp(manager);
        manager.WaypointsPending = true;
        manager.ProcessTrackData();
        return manager;
    }

    //! The example's race scene, started: Awake, then Start on every object.
    public static GameObject[] Race(int laps, Action<GameObject[]> setUp = null) {
        Clear();
        Cars = RaceExample.BuildScene(Segments, laps);
        // Runs between building and Awake and Start, so changes to the cars are in place when the
        // scripts start.
        if (setUp != null)
            setUp(Cars);
        targets = (int[])RaceExample.Grid.Clone();
        RaceExample.Send("Awake");
        RaceExample.Send("Start");
        return Cars;
    }

    public static void Frames(int count) {
        for (int i = 0; i < count; i++)
            RaceExample.Frame(Cars, targets);
    }

    //! Frames until the condition holds.
    public static void Until(Func<bool> condition) {
        for (int i = 0; !condition(); i++) {
            // 20000 frames is a limit of 400 simulated seconds.
            Assert.True(i < 20000, "condition not reached");
            Frames(1);
        }
    }

    //! A key pressed for one frame, which ends the fly-over; the camera takes its car on the next.
    public static void PressKey() {
        Input.anyKey = true;
        Frames(1);
        Input.anyKey = false;
        Frames(1);
    }

    //! Through the fly-over and the countdown to the race start.
    public static void StartRace() {
        // 10 frames of fly-over before the key.
        Frames(10);
        PressKey();
        Until(IRDSStatistics.GetCanRace);
    }

    public static T Find<T>() where T : Component {
        return (T)Object.FindObjectOfType(typeof(T));
    }

    public static IRDSCarControllerAI Driver(int car) {
        return Cars[car].GetComponent<IRDSCarControllerAI>();
    }
}
