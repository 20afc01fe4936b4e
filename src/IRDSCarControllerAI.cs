using UnityEngine;
using System.Collections.Generic;

public class IRDSCarControllerAI : MonoBehaviour {
    public int racePosition; //! written by IRDSStatistics
    public string al = ""; //! custom driver name

    private float raceStartTime;
    private float startTime;
    private int lap = 1;
    private bool endRace;
    private float totalTime;
    private int position;
    private int lastWaypoint;

    public IRDSCarControllInput GetCarInputs() {
        return GetComponent<IRDSCarControllInput>();
    }

    //! Start of the race and of the first lap
    public void SetStartTime(float time) {
        raceStartTime = time;
        startTime = time;
    }

    //! Start of the current lap
    public float GetStartTime() {
        return startTime;
    }

    public int GetLap() {
        return lap;
    }

    public bool GetEndRace() {
        return endRace;
    }

    public float GetTotalTime() {
        return totalTime;
    }

    //! Progress on the track, lower ahead
    public int GetPosition() {
        return position;
    }

    public void SetPosition(int value) {
        position = value;
    }

    public float GetEllapsedTime() {
        return endRace ? totalTime : Time.time - raceStartTime;
    }

    //! Counts the laps on the racing line: the nearest waypoint falling back from the end of the lap to its beginning is the line crossed.
    private void Update() {
        if (!IRDSStatistics.GetCanRace() || endRace)
            return;
        List<Transform> waypoints = IRDSWPManager.RacingLineWaypoints;
        int waypoint = IRDSWPManager.GetNearWaytpointTrackLimit(transform, waypoints, false);
        if (waypoint < lastWaypoint - waypoints.Count / 2) {
            if (lap >= IRDSStatistics.GetTotalLaps()) {
                endRace = true;
                totalTime = Time.time - raceStartTime;
            }
            else {
                lap++;
            }
            startTime = Time.time;
        }
        lastWaypoint = waypoint;
        position = -((endRace ? lap : lap - 1) * waypoints.Count + waypoint);
    }
}
