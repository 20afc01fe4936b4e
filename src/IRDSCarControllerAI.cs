using UnityEngine;

public class IRDSCarControllerAI : MonoBehaviour {
    public int racePosition; //! written by IRDSStatistics
    public string al = ""; //! custom driver name

    private float startTime;
    private int lap = 1;
    private bool endRace;
    private float totalTime;
    private int position;

    public IRDSCarControllInput GetCarInputs() {
        return GetComponent<IRDSCarControllInput>();
    }

    public void SetStartTime(float time) {
        startTime = time;
    }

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

    public int GetPosition() {
        return position;
    }

    public void SetPosition(int value) {
        position = value;
    }

    public float GetEllapsedTime() {
        return Time.time - startTime;
    }
}
