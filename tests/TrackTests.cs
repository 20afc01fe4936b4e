/*
 * Tests the waypoint manager's track processing on the example track. Each test builds the track
 * through Scene.Track, which clears the scene and runs an optional callback to change markers or
 * settings before ProcessTrackData. The test then checks the static waypoint lists that processing
 * fills. Other tests send Awake or OnDrawGizmos to the manager to check what a race loads or what
 * the editor shows. The lists are static and shared, so the tests rely on the assembly setting
 * that turns off parallel runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackTests {
    [Fact]
    public void ProcessingMakesTheRacingLineTheTrackLimitsTheBendTagsAndThePitLine() {
        IRDSWPManager manager = Scene.Track(m => {
            foreach (IRDSMarker marker in m.CenterMarkerRoot.GetComponentsInChildren<IRDSMarker>()) {
                // Every centre marker is widened by Fn.x and given offset2, so both limits can be
                // checked against a known sum.
                marker.Fn.x = 0.5f;
                marker.offset2 = new Vector2(1, 2);
            }
        });
        List<Transform> line = IRDSWPManager.RacingLineWaypoints;

        Assert.Equal(Scene.Segments, line.Count);
        Assert.False(manager.dataNotProcessed);
        Transform[] center = GameObject.Find("TrackCenter").GetComponentsInChildren<Transform>();
        // GetComponentsInChildren returns the root first, so centre index i pairs with limit index
        // i - 1. The loop samples every 37th waypoint.
        for (int i = 1; i < center.Length; i += 37) {
            Vector3 right = center[i].InverseTransformPoint(IRDSWPManager.RightLimitWaypoints[i - 1].position);
            Vector3 left = center[i].InverseTransformPoint(IRDSWPManager.LeftLimitWaypoints[i - 1].position);
            // Expected offsets from the centre: the right limit is 6 + 0.5 + 2 = 8.5 and the left
            // is -(6 + 0.5 - 1) = -5.5. So offset2.y adds to the right side and offset2.x
            // subtracts from the left.
            Assert.Equal(6 + 0.5f + 2, right.x, 3);
            Assert.Equal(-(6 + 0.5f - 1), left.x, 3);
        }
        Assert.Equal("STR", line[5].tag); // start straight
        Assert.Equal("RGT", line[30].tag); // wide right bend
        Assert.Equal("LFT", line[48].tag); // left kink
        Assert.Equal("STR", line[115].tag); // back straight

        Assert.Equal(manager.PitSegmentCount, IRDSWPManager.PitLineWaypoints.Count);
        // The pit line must begin exactly on the racing-line waypoint that processing chose as the
        // pit start.
        Assert.Equal(line[manager.PitStartWaypoint].position, IRDSWPManager.PitLineWaypoints[0].position); // not the preset start
        Transform firstPitMarker = manager.PitMarkerRoot.GetComponentsInChildren<IRDSMarker>()[0].transform;
        int nearest = IRDSWPManager.GetNearWaytpointTrackLimit(firstPitMarker, line, false);
        Assert.InRange(nearest, 0, 4); // the pit starts five waypoints before, across the start line
        // If the nearest waypoint is 2, the expected start is 230 - 1 - (5 - 2) = 226, which wraps
        // back over the start line.
        Assert.Equal(line.Count - 1 - (5 - nearest), manager.PitStartWaypoint);
        Vector3 lastPitMarker = RaceExample.PitMarkers[RaceExample.PitMarkers.Length - 1];
        // The pit end only has to lie within 13 units of the last pit marker.
        Assert.True(Vector3.Distance(line[manager.PitEndWaypoint].position, lastPitMarker) < 13);
    }

    [Fact]
    public void MarkersAreTakenInTheOrderOfTheirNumberNotOfTheirNameOrPlace() {
        Scene.Track(m => {
            foreach (GameObject root in new[] { m.RacingLineMarkerRoot, m.CenterMarkerRoot })
                foreach (Transform marker in root.GetComponentsInChildren<Transform>().Skip(1).Reverse()) {
                    marker.parent = null;
                    marker.parent = root.transform;
                }
            m.CenterMarkerRoot.GetComponentsInChildren<IRDSMarker>().First(c => c.name == "Marker_12").Fn.x = 4; // wider towards the centre marker 12
        });

        // Integer division gives the number of waypoints per marker. Marker i is expected at
        // waypoint i * perMarker.
        int perMarker = Scene.Segments / RaceExample.TrackMarkers.Length;
        for (int i = 0; i < RaceExample.TrackMarkers.Length; i++)
            Assert.True(Vector3.Distance(RaceExample.TrackMarkers[i], IRDSWPManager.RacingLineWaypoints[i * perMarker].position) < 0.01f);
        Transform[] center = GameObject.Find("TrackCenter").GetComponentsInChildren<Transform>();
        // Width is the distance from each centre waypoint to the right limit. Skip(1) lines the
        // centre children up with the limit list.
        float[] width = center.Skip(1).Select((c, i) => Vector3.Distance(c.position, IRDSWPManager.RightLimitWaypoints[i].position)).ToArray();
        Assert.Equal(6, width[10 * perMarker - 1], 3);
        // The waypoint just before marker 12 should be near 6 + 4 = 10 wide, while marker 10 keeps
        // the base width of 6.
        Assert.InRange(width[12 * perMarker - 1], 9.5f, 10);
    }

    [Fact]
    public void WithoutBankingTheRacingLineRadiiAreTheSame() {
        float[] banked = Scene.Track().radius1;
        float[] level = Scene.Track(m => m.ApplyBanking = false).radius1;

        Assert.All(banked, r => Assert.True(r > 0));
        Assert.Equal(banked, level);
    }

    [Fact]
    public void AwakeLoadsTheProcessedTrackForTheRace() {
        IRDSWPManager manager = Scene.Track();
        // Clearing the static lists proves that Awake refills them itself rather than reusing what
        // processing left behind.
        IRDSWPManager.RacingLineWaypoints = null;
        IRDSWPManager.PitLineWaypoints = null;

        manager.gameObject.SendMessage("Awake");

        Assert.Equal(GameObject.Find("RacingLine").transform.GetComponentsInChildren<Transform>().Skip(1), IRDSWPManager.RacingLineWaypoints);
        float[] distance = IRDSWPManager.SharedSegmentDistanceFromStart;
        Assert.Equal(Scene.Segments, distance.Length);
        // Distances from the start must rise strictly along the lap.
        Assert.All(Enumerable.Range(1, distance.Length - 1), i => Assert.True(distance[i] > distance[i - 1]));
        Assert.Equal(distance[distance.Length - 1], manager.SegmentDistanceFromStart1.Last());
        Assert.Equal(Scene.Segments, IRDSWPManager.SharedLeftLimitIndexes.Length);
        Assert.Equal(Scene.Segments, IRDSWPManager.SharedRightLimitIndexes.Length);
        Assert.Equal(manager.PitStartWaypoint, IRDSWPManager.PitStartWaypointShared);
        Assert.Equal(manager.PitEndWaypoint, IRDSWPManager.PitEndWaypointShared);
        Assert.Equal(manager.PitSegmentCount, IRDSWPManager.PitLineWaypoints.Count);
    }

    [Fact]
    public void AwakeOnUnprocessedDataReportsItsError() {
        IRDSWPManager manager = Scene.Track(m => m.processAllData = false);
        StringWriter errors = new StringWriter();
        TextWriter standardError = System.Console.Error;
        // Console.Error is redirected so the error text can be read. The finally block restores it
        // even if Awake throws.
        System.Console.SetError(errors);
        try {
            manager.gameObject.SendMessage("Awake");
        }
        finally {
            System.Console.SetError(standardError);
        }

        Assert.True(manager.dataNotProcessed);
        Assert.Contains("Track Waypoints Data has not been pre-processed!", errors.ToString());
    }

    [Fact]
    public void GizmosShowTheMarkersWithTheWaypointMeshOrHideThem() {
        IRDSWPManager manager = Scene.Track();
        GameObject[] roots = { manager.CenterMarkerRoot, manager.RacingLineMarkerRoot, manager.PitMarkerRoot };

        // With ShowWaypoints on, every marker and root gets the shared mesh and material and an
        // enabled renderer. With it off, every renderer is disabled.
        manager.ShowWaypoints = true;
        manager.gameObject.SendMessage("OnDrawGizmos");
        foreach (Transform marker in roots.SelectMany(r => r.GetComponentsInChildren<Transform>())) {
            Assert.Same(manager.WaypointMesh, marker.GetComponent<MeshFilter>().mesh);
            Assert.Same(manager.WaypointMaterial, marker.GetComponent<MeshRenderer>().material);
            Assert.True(marker.GetComponent<MeshRenderer>().enabled);
        }

        manager.ShowWaypoints = false;
        manager.gameObject.SendMessage("OnDrawGizmos");
        Assert.All(roots.SelectMany(r => r.GetComponentsInChildren<MeshRenderer>()), r => Assert.False(r.enabled));
    }
}
