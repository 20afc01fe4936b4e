/*
 * Turns hand-placed marker objects into dense waypoint chains for a race track and precomputes
 * per-waypoint data for them. In the editor, ProcessTrackData (while WaypointsPending is set)
 * samples Catmull-Rom splines through the sorted markers. It builds the TrackCenter, RacingLine,
 * trackLimitRight, trackLimitLeft and PitLine_Track objects under the IRDSManager, snaps them to
 * the ground, and tags turns and slopes. It stores distances, radii and nearest-limit indexes in
 * serialized arrays. At play time Awake copies those arrays and settings into static fields and
 * refills the static waypoint lists by finding the generated objects by name, so other code reads
 * the shared statics. OnDrawGizmos draws the chains and toggles marker meshes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Results of ProcessTrackData live in the public instance arrays so they are saved with the scene;
/// the static copies exist only after Awake has run.
/// </summary>
public class IRDSWPManager : MonoBehaviour {

	/// <summary>
	/// Additional roots whose child transforms get the waypoint mesh toggled along with the marker
	/// roots in OnDrawGizmos.
	/// </summary>
	public Transform[] ExtraRoots;
    /// <summary>
    /// Ordered children of the RacingLine object, container excluded; indexed in step with the
    /// per-waypoint arrays below and replaced by a new list on each rebuild.
    /// </summary>
    public static List<Transform> RacingLineWaypoints;
    /// <summary>
    /// When true, each spline closes from the last marker back onto the first and indexes wrap;
    /// when false, the end markers are doubled instead.
    /// </summary>
    public bool IsLoop = true;
    public bool HasPitLane = true;
	/// <summary>
	/// Also sizes the per-segment arrays, which are indexed by racing waypoint, so it must equal
	/// the racing-line waypoint count; createPoints makes exactly this many.
	/// </summary>
	public int SegmentCount = 1000; // The number of segments.
	/// <summary>
	/// Children of trackLimitRight in order; searched by GetBankedAngle and
	/// GetNearWaytpointTrackLimit.
	/// </summary>
	public static List<Transform> RightLimitWaypoints;
	/// <summary>
	/// Children of trackLimitLeft in order, built the same way as the right side.
	/// </summary>
	public static List<Transform> LeftLimitWaypoints;
	/// <summary>
	/// Children of PitLine_Track in order, from pit entry to pit exit.
	/// </summary>
	public static List<Transform> PitLineWaypoints;
    /// <summary>
    /// Scratch buffer rebuilt for each spline just before createPoints samples it.
    /// </summary>
    private Vector3[] ControlPoints;

	/// <summary>
	/// Gate for ProcessTrackData; GetWaypoints clears it, so it must be set again before each
	/// regeneration.
	/// </summary>
	public bool WaypointsPending;
	/// <summary>
	/// When set, racing-line waypoints get a roll taken from the slope between the nearest left and
	/// right limit points.
	/// </summary>
	public bool ApplyBanking;
	private int GizmoDrawCount;

	/// <summary>
	/// Parent of the numbered markers that the TrackCenter spline and the per-side track widths
	/// come from.
	/// </summary>
	public GameObject CenterMarkerRoot;
	/// <summary>
	/// Parent of the numbered markers the RacingLine spline passes through.
	/// </summary>
	public GameObject RacingLineMarkerRoot;
	/// <summary>
	/// Parent of the pit markers; the first and last decide where the pit line leaves and rejoins
	/// the racing line.
	/// </summary>
	public GameObject PitMarkerRoot;
	public GameObject AuxiliaryRoot;
	public GameObject BoundaryLeftRoot;
	/// <summary>
	/// Its child transforms only get the waypoint mesh toggled in OnDrawGizmos.
	/// </summary>
	public GameObject BoundaryRoot;
	public static Vector3 OriginOffset;
    public static float DefaultPitSpeed = 25;
    public static Vector3 LastOffset;
    public static float[] SharedSegmentDistanceFromStart; // DISTANCE FROM RACE START.
    /// <summary>
    /// GetWaypointsPits reallocates it to PitSegmentCount, replacing the racing-line values.
    /// </summary>
    public static float[] SegmentArcLengths; // DISTANCE ALONG THE NEXT SEGMENTS
    /// <summary>
    /// Kept just below the arc length so the chord-to-arc ratio in GetRadius stays under 1.
    /// </summary>
    public static float[] SegmentChordLengths; // STRAIGHT DISTANCE OVER THE SAME SEGMENTS
    public static float[] HillArcLengths;
    public static float[] HillChordLengths; // STRAIGHT DISTANCE OVER THE SAME HILL
    public static int[] SpareIndexes;
    public static int[] SpareIndexesShared;
    public static bool[] IsCurveSegment;// IF SEGMENT IS CURVE OR NOT.
    /// <summary>
    /// Assigned from radius1 in Awake; GetWaypoints replaces it with an empty SegmentCount array.
    /// </summary>
    public static float[] SharedSegmentRadii;
    public static float[] SharedPitRadii;
    public static float[] SharedHillRadii;
    /// <summary>
    /// Per racing waypoint: DOWN when the next waypoint is more than 0.02 higher, UP when it is
    /// more than 0.02 lower, otherwise STR.
    /// </summary>
    public static string[] SegmentSlopes;
    public static float[] SpareValues;
    /// <summary>
    /// ProcessTrackData overwrites it with the waypoint nearest the first pit marker, moved five
    /// back.
    /// </summary>
    public int PitStartWaypoint = 1990; // Racing line waypoint where the pit line starts.
    public int RacingStartIndex;
    public int RacingEndIndex;
    /// <summary>
    /// The Shared statics are copies of the instance settings made in Awake; they hold type
    /// defaults until then.
    /// </summary>
    public static int SegmentSampleCountShared;
    public static int RacingStartIndexShared;
    public static int RacingEndIndexShared;
    public static int PitStartWaypointShared;
    public static int PitEndWaypointShared;
    public static int PitSegmentCountShared;
    public static float PitSpeedFactorShared;
    public static float PitMaxSpeedShared;
    /// <summary>
    /// Per racing waypoint, index of the nearest left limit waypoint facing the same way; the right
    /// array below works alike.
    /// </summary>
    public static int[] SharedLeftLimitIndexes;
    public static int[] SharedRightLimitIndexes;
    public int PitEndWaypoint = 60; // Racing line waypoint where the pit line ends.
    /// <summary>
    /// Also the number of pit waypoints createPoints makes and the length of radiusPit1.
    /// </summary>
    public int PitSegmentCount = 25; // Quantity of waypoints to create the Pit line.
    public float PitSpeedFactor = 1.5f;
    public float PitMaxSpeed = 10; // Max speed on pits.
    public int SegmentSampleCount = 25;

    
    public Mesh WaypointMesh;
	public Material WaypointMaterial;
	public bool ShowWaypoints;
	/// <summary>
	/// Rays start this far above a waypoint so ground lying above its current height is still
	/// found.
	/// </summary>
	public float RayOffset = 50; // height of raycast

    public static float[] SpareSpeeds;
    public static float[] SpareSpeedsShared;

    /// <summary>
    /// Serialized results of ProcessTrackData, copied into the static Shared arrays in Awake.
    /// </summary>
    public float[] SegmentDistanceFromStart1;
    public float[] radius1;
    public float[] radiusHill1;
    public float[] radiusPit1;
    /// <summary>
    /// Filled only when processAllData is set and both limit lists exist.
    /// </summary>
    public int[] currentWaypointLeft1;
    public int[] currentWaypointRight1;
    /// <summary>
    /// Cleared only after the full processAllData pass in GetWaypoints; Awake pauses play while it
    /// is still set.
    /// </summary>
    public bool dataNotProcessed = true;
    /// <summary>
    /// Enables tagging, distances, radii, banking and limit lookups; without it only the geometry
    /// is rebuilt and dataNotProcessed is set.
    /// </summary>
    public bool processAllData;

   public static float GetPitMaxSpeed()
    {
        // Reads the static copy, so it returns 0 until some Awake has run.
        return PitMaxSpeedShared;
    }

    public int GetNumsegments()
    {
        return SegmentCount;
    }
    public static List<Transform> GetWaypointsList()
    {
        // Returns the static list reference; GetWaypoints and GetWaypoinsInitial assign a new
        // list, so a reference held from earlier keeps the old one.
        return RacingLineWaypoints;
    }

    /// <summary>
    /// Runs at play time: publishes the precomputed arrays and settings as statics, then relinks
    /// the static lists to the generated children. Those objects must exist and be active, as
    /// GameObject.Find returns null otherwise and the relinking throws.
    /// </summary>
    void Awake()
    {
        if (dataNotProcessed)
        {
            Debug.LogError("Track Waypoints Data has not been pre-processed! Please go to the herarchy view and select the IRDSManager object on the scene, this would process all the track data");
            // Debug.Break pauses the editor player; the rest of Awake still runs with whatever
            // arrays were saved.
            Debug.Break();
        }

        SharedSegmentDistanceFromStart = SegmentDistanceFromStart1;
        SharedSegmentRadii = radius1;
        SharedHillRadii = radiusHill1;
        SharedPitRadii = radiusPit1;
        SharedLeftLimitIndexes = currentWaypointLeft1;
        SharedRightLimitIndexes = currentWaypointRight1;
        RacingStartIndexShared = RacingStartIndex;
        RacingEndIndexShared = RacingEndIndex;
        PitMaxSpeedShared = PitMaxSpeed;
        PitStartWaypointShared = PitStartWaypoint;
        SegmentSampleCountShared = SegmentSampleCount;
        PitEndWaypointShared = PitEndWaypoint;
        PitSegmentCountShared = PitSegmentCount;
        PitSpeedFactorShared = PitSpeedFactor;

        // These calls only relink existing children; the pit list is read only when HasPitLane is
        // set, since PitLine_Track may not exist.
        GetWaypoinsInitial();

        GetTrackLimitsInitial();

        if (HasPitLane)
        {
            GetWaypoinsPitsInitial();
            PitMaxSpeedShared = PitMaxSpeed;
            PitStartWaypointShared = PitStartWaypoint;
            PitEndWaypointShared = PitEndWaypoint;
            PitSegmentCountShared = PitSegmentCount;
            PitSpeedFactorShared = PitSpeedFactor;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Triggers a full garbage collection once at startup.
        System.GC.Collect();

    }


    /// <summary>
    /// Evaluates a uniform Catmull-Rom spline at t in 0..1. Each section needs one point before and
    /// one after it, hence pts.Length - 3 sections; the curve runs from pts[1] to pts[Length - 2]
    /// through every point between. Example: 13 points give 10 sections, so t = 0.35 picks section
    /// 3 (points 3 to 6) with local u = 0.5.
    /// </summary>
    public Vector3 Interp(float t, Vector3[] pts)
    {
        int numSections = pts.Length - 3;
        // Clamping keeps t = 1 in the last section instead of reading past the array.
        int currPt = Mathf.Min(Mathf.FloorToInt(t * (float)numSections), numSections - 1);
        float u = t * (float)numSections - (float)currPt;

        Vector3 a = pts[currPt + 0];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];

        // At u = 0 this yields b and at u = 1 it yields c, so neighbouring sections meet at shared
        // points.
        return .5f * (
                   (-a + 3f * b - 3f * c + d) * (u * u * u)
                   + (2f * a - 5f * b + 4f * c - d) * (u * u)
                   + (-a + c) * u
                   + 2f * b
               );
    }

	/// <summary>
	/// Orders markers by the integer after the first underscore in their name, so Marker_10 follows
	/// Marker_9; a name without an underscore, or with a non-numeric part there, throws.
	/// </summary>
	int compareMarkerPos(IRDSMarker x, IRDSMarker y) {
		int numberFrom = Convert.ToInt32(x.name.Split('_')[1]);
		int numberTo = Convert.ToInt32(y.name.Split('_')[1]);
		return numberFrom.CompareTo(numberTo);

	}

	/// <summary>
	/// Rebuilds the generated lines in a fixed order: TrackCenter first, whose waypoints,
	/// orientations and per-marker sample counts feed GetTrackLimits; then both limit lines; then
	/// RacingLine; and last, when processAllData is set, the tags, distances and banking. Old
	/// generated objects are destroyed, so references to their waypoints stop working.
	/// </summary>
	void GetWaypoints()
	{
        // WAYPOINTS OF RACELINE
        WaypointsPending = false;

		IRDSManager controllerManager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;


		// DestroyImmediate matters here: the replacement gets the same name and is looked up by
		// name later in this call, which a deferred destroy would confuse.
		DestroyImmediate (GameObject.Find ("TrackCenter"));

		GameObject WaypointContainer = new GameObject ("TrackCenter");
		WaypointContainer.transform.parent = controllerManager.transform;

		Transform[] pitMarkers = PitMarkerRoot.GetComponentsInChildren<Transform>();

		// Pit markers get their mesh toggled here; the other marker roots are toggled in
		// OnDrawGizmos.
		activateMeshWaypoints(pitMarkers,ShowWaypoints);

        IRDSMarker[] waypoints = CenterMarkerRoot.GetComponentsInChildren<IRDSMarker> ();
		// Fewer than three markers skip the spline and leave RacingLineWaypoints as it was.
		if (waypoints.Length >2) {
			Array.Sort(waypoints, compareMarkerPos);

            // Loop: slot 0 holds the last marker and the final two slots hold markers 0 and 1, so
            // the last section runs from the last marker back to marker 0. Open: the first and
            // last markers are doubled so the curve starts and ends on them. Example: 10 markers
            // give 13 slots and 10 sections when looping, 12 slots and 9 sections when open.
            if (IsLoop)
            {
            ControlPoints = new Vector3[waypoints.Length+3];
            }else
            {
                ControlPoints = new Vector3[waypoints.Length + 2];
            }

            


			for (int i = 0; i < waypoints.Length; i++) {
				// Markers fill slots 1 to N, and each marker turns to face the next one.
				ControlPoints [i + 1] = waypoints [i].transform.position;

				if (i + 1 < waypoints.Length) {
					waypoints [i].transform.LookAt (waypoints [i + 1].transform);
				}
			}

			waypoints [0].transform.LookAt (waypoints [1].transform);

            if (IsLoop)
            {
                ControlPoints[0] = waypoints[waypoints.Length - 1].transform.position;
            }else
            {
                ControlPoints[0] = waypoints[0].transform.position;

            }

            if (IsLoop)
            {
                waypoints[waypoints.Length - 1].transform.LookAt(waypoints[0].transform);
                ControlPoints[ControlPoints.Length - 3] = waypoints[waypoints.Length - 1].transform.position;
                ControlPoints[ControlPoints.Length - 2] = waypoints[0].transform.position;
                ControlPoints[ControlPoints.Length - 1] = waypoints[1].transform.position;
            }
            else
            {
                ControlPoints[ControlPoints.Length - 1] = waypoints[waypoints.Length - 1].transform.position;

            }

			// This overload also records on each marker how many samples fell in the section it
			// starts, which GetTrackLimits uses to spread width changes.
			createPoints (SegmentCount, ControlPoints, WaypointContainer.transform, true,waypoints);
			// Element 0 of GetComponentsInChildren is the container itself, so copying starts at
			// 1.
			Transform[] CenterWaypointReference = GameObject.Find ("TrackCenter").GetComponentsInChildren<Transform> ();

			RacingLineWaypoints = new List<Transform> ();

			for (int i = 1; i < CenterWaypointReference.Length; i++) {

				RacingLineWaypoints.Add (CenterWaypointReference [i].transform);
			}



			// Each waypoint faces the next, then the chain closes: last toward first, first toward
			// second. GetTrackLimits offsets along these right vectors, so this must run before
			// it.
			for (int i = 1; i < CenterWaypointReference.Length; i++) {
				
				if (i + 1 < RacingLineWaypoints.Count) {
					RacingLineWaypoints [i].transform.LookAt (RacingLineWaypoints [i + 1]);
				}
			}

			RacingLineWaypoints [RacingLineWaypoints.Count-1].transform.LookAt (RacingLineWaypoints [0]);
			RacingLineWaypoints [0].transform.LookAt (RacingLineWaypoints [1]);




		}
        // Fresh zeroed arrays on each run; GetDistanceOfSegments adds into SegmentArcLengths, so
        // reused arrays would double the sums.
        SegmentArcLengths = new float[SegmentCount];
		SegmentChordLengths = new float[SegmentCount];
        SharedSegmentRadii = new float[SegmentCount];
        SharedHillRadii = new float[SegmentCount];

        SegmentSlopes = new string[SegmentCount];
        IsCurveSegment = new bool[SegmentCount];
        //Get Track Limits
        GetTrackLimits();

		// When a RacingLine already exists, its per-waypoint Hj values are copied by index onto
		// the new waypoints after regeneration.
		bool generateRace = true;
		IRDSSpeedLimits[] PreviousSpeedLimits = new IRDSSpeedLimits[0];
		
		if (GameObject.Find ("RacingLine")) {
			generateRace = false;
			PreviousSpeedLimits = GameObject.Find ("RacingLine").GetComponentsInChildren<IRDSSpeedLimits> ();

		} 
		DestroyImmediate (GameObject.Find ("RacingLine"));
		GameObject RacingLineContainer = new GameObject ("RacingLine");
		RacingLineContainer.transform.parent = controllerManager.transform;



		waypoints = RacingLineMarkerRoot.GetComponentsInChildren<IRDSMarker> ();

		if (waypoints.Length >2) {
			Array.Sort(waypoints, compareMarkerPos);
            if (IsLoop)
            {
             ControlPoints = new Vector3[waypoints.Length + 3];
            }
            else
            {
                ControlPoints = new Vector3[waypoints.Length + 2];
            }


            for (int i = 0; i < waypoints.Length; i++) {
                ControlPoints[i + 1] = waypoints [i].transform.position;

                if (i + 1 < waypoints.Length) {
					waypoints [i].transform.LookAt (waypoints [i + 1].transform);
				}
			}

			waypoints [0].transform.LookAt (waypoints [1].transform);

            if (IsLoop)
            {
                ControlPoints[0] = waypoints[waypoints.Length - 1].transform.position;
            }else
            {
                ControlPoints[0] = waypoints[0].transform.position;

            }

            if (IsLoop)
            {
                waypoints[waypoints.Length - 1].transform.LookAt(waypoints[0].transform);
                ControlPoints[ControlPoints.Length - 3] = waypoints[waypoints.Length - 1].transform.position;
                ControlPoints[ControlPoints.Length - 2] = waypoints[0].transform.position;
                ControlPoints[ControlPoints.Length - 1] = waypoints[1].transform.position;
            }
            else
            {
                ControlPoints[ControlPoints.Length - 1] = waypoints[waypoints.Length - 1].transform.position;

            }
			// This overload sets HK to the section index and Hk to the overall sample index,
			// unlike the TrackCenter overload.
			createPoints (SegmentCount, ControlPoints, RacingLineContainer.transform, true);

			if (!generateRace) {
				IRDSSpeedLimits[] CenterWaypointReference = GameObject.Find ("RacingLine").GetComponentsInChildren<IRDSSpeedLimits> ();

				if (PreviousSpeedLimits.Length != 0) {
					// Copies pairwise by index up to the shorter of the two arrays.
					for (int i = 0; i < PreviousSpeedLimits.Length && i < CenterWaypointReference.Length; i++) {
						CenterWaypointReference [i].Hj = PreviousSpeedLimits [i].Hj;
					}
				}
			}
			Transform[] CenterWaypointReference2 = GameObject.Find ("RacingLine").GetComponentsInChildren<Transform> ();
			RacingLineWaypoints = new List<Transform> ();

            for (int i = 1; i < CenterWaypointReference2.Length; i++)
            {

                RacingLineWaypoints.Add(CenterWaypointReference2[i].transform);
            }


            // Each step grounds waypoints i-2 and i-1 before turning i-2 toward i-1, so headings
            // follow the slope; waypoint 0 and the closing pair are handled after the loop.
            for (int i = 1; i < CenterWaypointReference2.Length; i++)
            {

                if (i > 2)
                {
                    GetWaypointsDistance(RacingLineWaypoints[i - 2]);
                    GetWaypointsDistance(RacingLineWaypoints[i - 1]);
                    RacingLineWaypoints[i - 2].transform.LookAt(RacingLineWaypoints[i - 1]);

                }

            }

            // Make sure all waypoints are on the ground
            WaypointsPending = false;
            int num = 0;
            GetWaypointsDistance(RacingLineWaypoints[RacingLineWaypoints.Count - 1]);
            GetWaypointsDistance(RacingLineWaypoints[0]);
            GetWaypointsDistance(RacingLineWaypoints[1]);

            RacingLineWaypoints[RacingLineWaypoints.Count - 1].transform.LookAt(RacingLineWaypoints[0]);
			RacingLineWaypoints [0].transform.LookAt (RacingLineWaypoints [1]);

            if (processAllData)
            {
                for (int i = 0; i < RacingLineWaypoints.Count; i++)
                {
                    // num is the next index, wrapping the last waypoint to 0.
                    num = i + 1;
                    if (num > RacingLineWaypoints.Count - 1)
                    {
                        num = 0;
                    }

                    Vector3 fv = RacingLineWaypoints[i].rotation * Vector3.forward;
                    Vector3 fv2 = RacingLineWaypoints[num].rotation * Vector3.forward;

                    // Headings are in degrees, measured from +z toward +x; DeltaAngle gives the
                    // signed turn in -180..180, positive to the right. Example: headings of 10 and
                    // 12 give +2, tagged RGT.
                    float ang = Mathf.Atan2(fv.x, fv.z) * Mathf.Rad2Deg;
                    float ang2 = Mathf.Atan2(fv2.x, fv2.z) * Mathf.Rad2Deg;

                    float angle = Mathf.DeltaAngle(ang, ang2);
                    float yDif = RacingLineWaypoints[i].position.y - RacingLineWaypoints[num].position.y;
                    // yDif is this height minus the next one, so a waypoint followed by one 0.05
                    // higher gets DOWN.
                    if (yDif < -0.02f)
                    {
                        SegmentSlopes[i] = "DOWN";
                    }
                    else if (yDif > 0.02f)
                    {
                        SegmentSlopes[i] = "UP";
                    }
                    else
                    {
                        SegmentSlopes[i] = "STR";
                    }

                    // Turns under 0.25 degrees per waypoint count as straight; LFT, RGT and STR
                    // must exist in the project's tag list, or the assignment throws.
                    if (angle < -0.25f)
                    {
                        RacingLineWaypoints[i].tag = "LFT";
                    }
                    else if (angle > 0.25f)
                    {
                        RacingLineWaypoints[i].tag = "RGT";
                    }
                    else
                    {
                        RacingLineWaypoints[i].tag = "STR";
                    }

                    GetSegmentIsCurve(i);

                }
                // The last waypoint copies waypoint 0's tag, so both sides of the seam are
                // classified alike.
                RacingLineWaypoints[RacingLineWaypoints.Count - 1].tag = RacingLineWaypoints[0].tag;
                GetSegmentIsCurve(RacingLineWaypoints.Count - 1);

                // Runs on the final ground heights and the zeroed arrays from above; only
                // horizontal distances are summed.
                for (int i = 0; i < RacingLineWaypoints.Count; i++)
                    GetDistanceOfSegments(i, RacingLineWaypoints);

                if (RacingLineWaypoints != null && RacingLineWaypoints.Count > 2 && ApplyBanking)
                {
                    for (int i = 0; i < RacingLineWaypoints.Count; i++)
                    {
                        Quaternion bankedRotation;
                        // RGT gets a negative roll, LFT a positive roll and STR none; the size
                        // comes from GetBankedAngle, so both limit lines must already exist.
                        if (RacingLineWaypoints[i].tag == "RGT")
                        {
                            bankedRotation = Quaternion.Euler(RacingLineWaypoints[i].rotation.eulerAngles.x,
                                                                 RacingLineWaypoints[i].rotation.eulerAngles.y,
                                                                 Mathf.Abs(GetBankedAngle(RacingLineWaypoints[i])) * -1);

                        }
                        else if (RacingLineWaypoints[i].tag == "STR")
                        {
                            bankedRotation = Quaternion.Euler(RacingLineWaypoints[i].rotation.eulerAngles.x,
                                                                RacingLineWaypoints[i].rotation.eulerAngles.y,
                                                                0);

                        }
                        else
                        {
                            bankedRotation = Quaternion.Euler(RacingLineWaypoints[i].rotation.eulerAngles.x,
                                                                RacingLineWaypoints[i].rotation.eulerAngles.y,
                                                                Mathf.Abs(GetBankedAngle(RacingLineWaypoints[i])));
                        }
                        RacingLineWaypoints[i].rotation = bankedRotation;

                    }


                }
                dataNotProcessed = false;
            }
            else
            {
                // Left set so Awake reports that the track data is incomplete.
                dataNotProcessed = true;
            }
		}
	}

	/// <summary>
	/// Relinks RacingLineWaypoints to the existing RacingLine children without regenerating them,
	/// in hierarchy order.
	/// </summary>
	void GetWaypoinsInitial() {
		Transform[] CenterWaypointReference2 = GameObject.Find ("RacingLine").GetComponentsInChildren<Transform> ();
		RacingLineWaypoints = new List<Transform> ();

        for (int i = 1; i < CenterWaypointReference2.Length; i++)
        {

            RacingLineWaypoints.Add(CenterWaypointReference2[i].transform);
        }

    }

    // Pit Line
    void GetWaypoinsPitsInitial()
    {
        // Requires an active PitLine_Track object; Find returns null otherwise and the call
        // throws.
        Transform[] CenterWaypointReference = GameObject.Find("PitLine_Track").GetComponentsInChildren<Transform>();
        PitLineWaypoints = new List<Transform>();

        for (int i = 1; i < CenterWaypointReference.Length; i++)
        {

            PitLineWaypoints.Add(CenterWaypointReference[i].transform);
        }

    }

    /// <summary>
    /// Same relinking for both limit lines; both objects must exist.
    /// </summary>
    void GetTrackLimitsInitial()
    {
        GameObject trackLimitRight = GameObject.Find("trackLimitRight");
        GameObject trackLimitLeft = GameObject.Find("trackLimitLeft");
        RightLimitWaypoints = new List<Transform>();
        LeftLimitWaypoints = new List<Transform>();
        Transform[] CenterWaypointReference = trackLimitRight.GetComponentsInChildren<Transform>();
        for (int i = 1; i < CenterWaypointReference.Length; i++)
        {

            RightLimitWaypoints.Add(CenterWaypointReference[i]);
        }
        CenterWaypointReference = trackLimitLeft.GetComponentsInChildren<Transform>();
        for (int i = 1; i < CenterWaypointReference.Length; i++)
        {

            LeftLimitWaypoints.Add(CenterWaypointReference[i]);
        }
    }

    /// <summary>
    /// Places one right and one left limit point beside each TrackCenter waypoint, at half of
    /// controllerManager.Ff plus a per-side value. That value moves from each marker's setting
    /// toward the next marker's, guided by the HK and Hk values createPoints stored. Must run after
    /// TrackCenter is built and oriented in GetWaypoints.
    /// </summary>
    void GetTrackLimits() {


		IRDSManager controllerManager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;


		DestroyImmediate (GameObject.Find ("trackLimitRight"));
		GameObject RightLimitContainer = new GameObject ("trackLimitRight");
		RightLimitContainer.transform.parent = controllerManager.transform;

		DestroyImmediate (GameObject.Find ("trackLimitLeft"));
		GameObject LeftLimitContainer = new GameObject ("trackLimitLeft");
		LeftLimitContainer.transform.parent = controllerManager.transform;

		Transform[] waypointsCenter = GameObject.Find ("TrackCenter").GetComponentsInChildren<Transform>();
		// These components sit only on the waypoints, not the container, so info[i - 1] belongs to
		// transform[i].
		IRDSSpeedLimits[] waypointsCenterInfo = GameObject.Find ("TrackCenter").GetComponentsInChildren<IRDSSpeedLimits>();
		IRDSMarker[] waypoints = CenterMarkerRoot.GetComponentsInChildren<IRDSMarker>();
		Array.Sort(waypoints, compareMarkerPos);

		float previousLeft,previousRight;
		int nextMarker = 0;
		float segDistLeft;
		float segDistRight;
		int endSegment;

		if (waypoints.Length >2) {
			// Starting per-side values from marker 0: Fn.x plus offset2.y for the right line, Fn.x
			// minus offset2.x for the left.
			previousLeft = waypoints [0].Fn.x + waypoints [0].offset2.y;
			previousRight = waypoints [0].Fn.x - waypoints [0].offset2.x;
			for (int i = 1; i < waypointsCenter.Length; i++) {



				// HK is the section index, so HK + 1 is the marker that ends the section; past the
				// last marker it wraps to marker 0.
				nextMarker = waypointsCenterInfo [i - 1].HK + 1;
				if (nextMarker < 0) {
					nextMarker = 0;
				}
				endSegment = nextMarker;
				if (endSegment > waypoints.Length - 1) {
					endSegment = 0;
				}
				// Track Limits
				segDistLeft = Mathf.Lerp (previousLeft, waypoints [endSegment].Fn.x + waypoints [endSegment].offset2.y, (Mathf.Clamp01 (waypointsCenterInfo [i - 1].Hk / waypoints [endSegment].Fn.y)));
				segDistRight = Mathf.Lerp (previousRight, waypoints [endSegment].Fn.x - waypoints [endSegment].offset2.x, (Mathf.Clamp01 (waypointsCenterInfo [i - 1].Hk / waypoints [endSegment].Fn.y)));
				previousLeft = segDistLeft;
				previousRight = segDistRight;

				GameObject WaypointRight = new GameObject ("Waypoint_" + i);
				// The right point lies along the center waypoint's right vector and the left point
				// along its opposite.
				WaypointRight.transform.position = waypointsCenter [i].position + waypointsCenter [i].right * ((controllerManager.Ff / 2) + segDistLeft);
				WaypointRight.transform.parent = RightLimitContainer.transform;


				GameObject WaypointLeft = new GameObject ("Waypoint_" + i);
				WaypointLeft.transform.position = waypointsCenter [i].position + -waypointsCenter [i].right * ((controllerManager.Ff / 2) + segDistRight);
				WaypointLeft.transform.parent = LeftLimitContainer.transform;
			}


            // RIGHT
            Transform[] CenterWaypointReference = GameObject.Find("trackLimitRight").GetComponentsInChildren<Transform>();
            RightLimitWaypoints = new List<Transform>();

            for (int i = 1; i < CenterWaypointReference.Length; i++)
            {

                // Each limit waypoint is grounded with its successor and turned to face it, so its
                // forward follows the track; the parallel check in GetNearWaytpointTrackLimit
                // relies on this.
                if ((i + 1) < CenterWaypointReference.Length)
                {
                    GetWaypointsDistance(CenterWaypointReference[i].transform);
                    GetWaypointsDistance(CenterWaypointReference[i + 1].transform);
                    CenterWaypointReference[i].transform.LookAt(CenterWaypointReference[i + 1].transform);
                }
                RightLimitWaypoints.Add(CenterWaypointReference[i].transform);
            }

            // Make sure all waypoints are on the ground
            WaypointsPending = false;
            GetWaypointsDistance(RightLimitWaypoints[(RightLimitWaypoints.Count - 1)]);
            // The last waypoint is turned toward list element 1, and element 0 also faces element
            // 1.
            RightLimitWaypoints[(RightLimitWaypoints.Count - 1)].transform.LookAt(RightLimitWaypoints[1]);
            RightLimitWaypoints[0].transform.LookAt(RightLimitWaypoints[1]);

            // LEFT		
            CenterWaypointReference = GameObject.Find("trackLimitLeft").GetComponentsInChildren<Transform>();
            LeftLimitWaypoints = new List<Transform>();

            for (int i = 1; i < CenterWaypointReference.Length; i++)
            {
                if (i + 1 < (CenterWaypointReference.Length))
                {
                    GetWaypointsDistance(CenterWaypointReference[i].transform);
                    GetWaypointsDistance(CenterWaypointReference[i + 1].transform);
                    CenterWaypointReference[i].transform.LookAt(CenterWaypointReference[i + 1].transform);
                }
                LeftLimitWaypoints.Add(CenterWaypointReference[i].transform);
            }


          

            // Make sure all waypoints are on the ground
            WaypointsPending = false;
            GetWaypointsDistance(LeftLimitWaypoints[(LeftLimitWaypoints.Count - 1)]);
            LeftLimitWaypoints[(LeftLimitWaypoints.Count - 1)].transform.LookAt(LeftLimitWaypoints[1]);
            LeftLimitWaypoints[0].transform.LookAt(LeftLimitWaypoints[1]);
        }
    }

    /// <summary>
    /// Public entry point for rebuilding all generated data; it does nothing unless
    /// WaypointsPending is set. Racing-line radii are computed before GetWaypointsPits reallocates
    /// the shared arc and chord arrays for the pit line, so the order below matters.
    /// </summary>
    public void ProcessTrackData()
    {
        // PROCESS TRACK DATA
        if (WaypointsPending)
        {
            GetWaypoints();

            if (processAllData)
            {
                // The racing-line markers serve only to check that a racing line was generated.
                IRDSMarker[] waypoints = RacingLineMarkerRoot.GetComponentsInChildren<IRDSMarker>();
                if (waypoints != null && waypoints.Length > 2)
                {
                    GetWaypoinsInitial();
                    GetSegmentDistanceFromStart();
                    GetRadiusHill();

                    // Reads the arc and chord arrays that GetWaypoints filled for the racing line.
                    radius1 = GetRadius(RacingLineWaypoints, SegmentCount, SegmentArcLengths, SegmentChordLengths);
                    int i = 0;
                    currentWaypointLeft1 = new int[RacingLineWaypoints.Count];
                    currentWaypointRight1 = new int[RacingLineWaypoints.Count];
                    // Each racing waypoint records the nearest limit waypoint on each side whose
                    // heading is within about 25.8 degrees of its own.
                    if (LeftLimitWaypoints != null && RightLimitWaypoints != null)
                    {
                        foreach (Transform waypoint in RacingLineWaypoints)
                        {
                            currentWaypointLeft1[i] = GetNearWaytpointTrackLimit(waypoint, LeftLimitWaypoints, true);
                            currentWaypointRight1[i] = GetNearWaytpointTrackLimit(waypoint, RightLimitWaypoints, true);
                            i++;

                        }
                    }
                }

            }

            if (HasPitLane)
            {
                IRDSMarker[] pitaux = PitMarkerRoot.GetComponentsInChildren<IRDSMarker>();
                if (pitaux.Length > 0)
                {
                    // Pit start is the racing waypoint nearest the first pit marker, moved back
                    // five; below index 5 it wraps, so index 2 with 1000 waypoints gives 1000 - 1
                    // - 3 = 996.
                    PitStartWaypoint = GetNearWaytpointTrackLimit(pitaux[0].transform, RacingLineWaypoints, false);

                    if (PitStartWaypoint - 5 >= 0)
                    {
                        PitStartWaypoint = PitStartWaypoint - 5;

                    }
                    else
                    {
                        PitStartWaypoint = RacingLineWaypoints.Count - 1 - (5 - PitStartWaypoint);

                    }

                    // Pit end is the racing waypoint nearest the last pit marker, with no shift.
                    PitEndWaypoint = GetNearWaytpointTrackLimit(pitaux[pitaux.Length - 1].transform, RacingLineWaypoints, false);

                }
                // Runs even when no IRDSMarker is found, keeping the stored start and end indexes.
                GetWaypointsPits();
                if (pitaux.Length > 0)
                    radiusPit1 = GetRadius(PitLineWaypoints, PitSegmentCount, SegmentArcLengths, SegmentChordLengths);
            }


        }
    }


    /// <summary>
    /// Editor drawing when TrackCenter exists: the racing line in red, limit lines in yellow and
    /// the pit line in green, joined point to point, only while ShowWaypoints is set. RacingLine
    /// and both limit objects must exist too. Marker meshes are toggled on each call, whether or
    /// not lines are drawn.
    /// </summary>
    void OnDrawGizmos()
	{

        if(GameObject.Find("TrackCenter"))
        {
            int i = 0;
            Gizmos.color = Color.red;

            Transform[] racingLineMarkers = RacingLineMarkerRoot.GetComponentsInChildren<Transform>();
            Transform[] boundaryMarkers = BoundaryRoot.GetComponentsInChildren<Transform>();
            Transform[] pitMarkers = PitMarkerRoot.GetComponentsInChildren<Transform>();
            Transform[] waypointsRacingLine = GameObject.Find("RacingLine").GetComponentsInChildren<Transform>();
            Transform[] waypointsTrackLimitRight = GameObject.Find("trackLimitRight").GetComponentsInChildren<Transform>();
            Transform[] waypointsTrackLimitLeft = GameObject.Find("trackLimitLeft").GetComponentsInChildren<Transform>();
            // The loop runs to the longest array; shorter arrays fall back to element 0, which is
            // the container transform.
            int lenght = (waypointsRacingLine.Length >= waypointsTrackLimitRight.Length) ? waypointsRacingLine.Length : waypointsTrackLimitRight.Length;

            Transform[] waypointsPitLine = new Transform[0];
            bool PitLineActive = GameObject.Find("PitLine_Track") ? true : false;
            if (HasPitLane)
            {
                if (PitLineActive)
                {
                    waypointsPitLine = GameObject.Find("PitLine_Track").GetComponentsInChildren<Transform>();
                    lenght = (lenght >= waypointsPitLine.Length) ? lenght : waypointsPitLine.Length;
                }
            }
            if (ShowWaypoints)
            {

                for (i = 0; (i < lenght); i++)
                {
                    var spot = waypointsRacingLine[(i < waypointsRacingLine.Length) ? i : 0].position;
                    var spot2 = waypointsTrackLimitLeft[(i < waypointsTrackLimitLeft.Length) ? i : 0].position;
                    var spot3 = waypointsTrackLimitRight[(i < waypointsTrackLimitRight.Length) ? i : 0].position;
                    var spot4 = Vector3.zero;
                    if (HasPitLane)
                    {
                        if (PitLineActive)
                        {
                            spot4 = waypointsPitLine[(i < waypointsPitLine.Length) ? i : 0].position;
                        }
                    }
                    // Starting at 2 makes the first line join elements 1 and 2, skipping the
                    // container at 0.
                    if (i > 1 && i < lenght)
                    {

                        Gizmos.color = Color.red;
                        var prevSpot = waypointsRacingLine[((i - 1) < waypointsRacingLine.Length) ? (i - 1) : 0].position;
                        var prevSpot2 = waypointsTrackLimitRight[((i - 1) < waypointsTrackLimitRight.Length) ? (i - 1) : 0].position;
                        var prevSpot3 = waypointsTrackLimitLeft[((i - 1) < waypointsTrackLimitLeft.Length) ? (i - 1) : 0].position;
                        Gizmos.DrawLine(prevSpot, spot);
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawLine(prevSpot2, spot3);
                        Gizmos.DrawLine(prevSpot3, spot2);
                        if (HasPitLane)
                        {
                            if (PitLineActive)
                            {
                                // The pit line stops at its own length instead of falling back to
                                // element 0.
                                if (i < waypointsPitLine.Length)
                                {
                                    var prevSpot4 = waypointsPitLine[((i - 1) < waypointsPitLine.Length) ? (i - 1) : 0].position;
                                    Gizmos.color = Color.green;
                                    Gizmos.DrawLine(prevSpot4, spot4);
                                }
                            
                            }
                        }
                    }



                }
                GizmoDrawCount++;

                // Closing segments join the last waypoint to element 1, the first real waypoint
                // here, since these arrays still include the container.
                if (IsLoop)
                {
                    if (waypointsRacingLine.Length > 1)
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(waypointsRacingLine[(waypointsRacingLine.Length - 1)].position, waypointsRacingLine[1].position);
                    }

                    if (waypointsTrackLimitRight.Length > 1)
                    {
                        Gizmos.color = Color.yellow;
                        Gizmos.DrawLine(waypointsTrackLimitRight[(waypointsTrackLimitRight.Length - 1)].position, waypointsTrackLimitRight[1].position);
                    }
                    if (waypointsTrackLimitLeft.Length > 1)
                    {
                        Gizmos.DrawLine(waypointsTrackLimitLeft[(waypointsTrackLimitLeft.Length - 1)].position, waypointsTrackLimitLeft[1].position);
                    }
                }

            }


            // Waypoints with Mesh
            activateMeshWaypoints(racingLineMarkers, ShowWaypoints);
            activateMeshWaypoints(pitMarkers, ShowWaypoints);
            activateMeshWaypoints(boundaryMarkers, ShowWaypoints);
            activateMeshWaypoints(CenterMarkerRoot.GetComponentsInChildren<Transform>(), ShowWaypoints);
            if (ExtraRoots.Length != 0)
            {
                foreach (Transform root in ExtraRoots)
                {
                    Transform[] rootTransforms = root.GetComponentsInChildren<Transform>();
                    activateMeshWaypoints(rootTransforms, ShowWaypoints);
                }
            }

        }

    }

	/// <summary>
	/// Makes sure every transform, containers included, has a MeshFilter and a MeshRenderer, then
	/// shows WaypointMesh with WaypointMaterial or hides the renderer; the added components stay
	/// when hidden.
	/// </summary>
	void activateMeshWaypoints(Transform[] waypointsToActivate, bool activate){
		foreach (Transform waypoint in waypointsToActivate) {
			if (!waypoint.gameObject.GetComponent<MeshFilter> ()) {
				waypoint.gameObject.AddComponent<MeshFilter> ();
			}
			if (!waypoint.gameObject.GetComponent<MeshRenderer> ()) {
				waypoint.gameObject.AddComponent<MeshRenderer> ();
			}
			if (activate) {
				waypoint.gameObject.GetComponent<MeshFilter> ().mesh = WaypointMesh;
				waypoint.gameObject.GetComponent<MeshRenderer> ().material = WaypointMaterial;
				waypoint.gameObject.GetComponent<MeshRenderer> ().enabled = activate;

			} else {
				waypoint.gameObject.GetComponent<MeshRenderer> ().enabled = activate;
			}
		}
	}


	/// <summary>
	/// Each call adds another LineRenderer with one vertex per racing waypoint; the line does not
	/// close back to the first waypoint.
	/// </summary>
	void renderLines(){
		LineRenderer lines = this.gameObject.AddComponent<LineRenderer>();
		lines.SetWidth(.5f,.5f);
		lines.SetColors(Color.yellow, Color.blue);
		lines.SetVertexCount(RacingLineWaypoints.Count);
		for(int i = 0; i < RacingLineWaypoints.Count;i++)
			lines.SetPosition(i, RacingLineWaypoints[i].transform.position);
	}
	/// <summary>
	/// Drops a waypoint onto the ground below it by changing only its y. The ray starts RayOffset
	/// above and hits only layer 8 (mask 1 &lt;&lt; 8); if nothing is hit, the position stays as it
	/// was.
	/// </summary>
	void GetWaypointsDistance(Transform waypoint){
		LayerMask tempMask = (int)Mathf.Pow(2, 8);
		RaycastHit hit;
		Vector3 fixedPos =  new Vector3(waypoint.position.x,waypoint.position.y  + RayOffset,waypoint.position.z);


		if (Physics.Raycast(fixedPos, -Vector3.up, out hit,Mathf.Infinity,tempMask)) {

			// A non-trigger first hit sets the height directly.
			if (!hit.collider.isTrigger) {
				waypoint.position = new Vector3(waypoint.position.x, hit.point.y,waypoint.position.z);
			}

		}
		// If the first hit was a trigger, every hit within 1000 units is checked and the last
		// non-trigger one in the returned array sets the height; RaycastAll does not sort its
		// results by distance.
		if (hit.collider != null && hit.collider.isTrigger) {
			RaycastHit[] hits;
			hits = Physics.RaycastAll(fixedPos, -Vector3.up, 1000, tempMask);

			foreach (RaycastHit hitTemp in hits) {
				if (!hitTemp.collider.isTrigger) {
					waypoint.position = new Vector3(waypoint.position.x, hitTemp.point.y,waypoint.position.z);
				} 
			}
		}
	}


	/// <summary>
	/// Finds the nearest left and right limit waypoints, measured in the waypoint's local space,
	/// turns the right one to face the left one, reads its pitch in -180..180, then restores its
	/// rotation. The caller uses only the size, which is the slope angle between the edges.
	/// Example: edges 10 apart with one side 1 lower give about 5.7 degrees.
	/// </summary>
	private float GetBankedAngle(Transform waypoint){

		float magnitude = float.MaxValue;
		float magnitudeTemp = 0;
		int minIndexLeft = 0;
		for (int i = 0; i < LeftLimitWaypoints.Count; i++) {
			Vector3 relativePoint = waypoint.InverseTransformPoint(LeftLimitWaypoints[i].position);
			magnitudeTemp = relativePoint.magnitude;
			if (magnitudeTemp < magnitude && magnitudeTemp >= 0) {
				magnitude = magnitudeTemp;
				minIndexLeft = i;
				
			}

		}
		magnitude = float.MaxValue;
		int minIndexRight = 0;
		for (int i = 0; i < RightLimitWaypoints.Count; i++) {
			Vector3 relativePoint = waypoint.InverseTransformPoint(RightLimitWaypoints [i].position);
			magnitudeTemp = relativePoint.magnitude;
			if (magnitudeTemp < magnitude) {
				magnitude = magnitudeTemp;
				minIndexRight = i;

			}

		}

        // Saved and restored so the limit line keeps its orientation.
        Quaternion origRot = RightLimitWaypoints[minIndexRight].rotation;


        RightLimitWaypoints[minIndexRight].LookAt(LeftLimitWaypoints[minIndexLeft]);

            float x = Mathf.DeltaAngle(0, RightLimitWaypoints[minIndexRight].rotation.eulerAngles.x);

		RightLimitWaypoints [minIndexRight].rotation = origRot;
		return x;
	}

    /// <summary>
    /// Linear search over entries 0 to Count - 2 for the one closest to waypoint. With
    /// checkIfAreParallel, an entry counts only if the dot product of both forward vectors exceeds
    /// 0.9, under about 25.8 degrees apart; if none qualifies, 0 is returned.
    /// </summary>
    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<Transform> waypointTrackLimit, bool checkIfAreParallel)
    {
        float magnitude = float.MaxValue;
        float magnitudeTemp = 0;
        int minIndex = 0;
        for (int i = 0; i < waypointTrackLimit.Count - 1; i++)
        {
            Vector3 relativePoint = waypoint.InverseTransformPoint(waypointTrackLimit[i].position);

            //To use direction or not
            float dot = Vector3.Dot(waypoint.transform.forward, waypointTrackLimit[i].transform.forward);
            if (!checkIfAreParallel)
            {
                dot = 1;
            }

            magnitudeTemp = relativePoint.magnitude;
            if (magnitudeTemp < magnitude && dot > 0.9f)
            {
                magnitude = magnitudeTemp;
                minIndex = i;

            }

        }
        return minIndex;

    }

    /// <summary>
    /// Same search over marker positions, with no direction check.
    /// </summary>
    public static int GetNearWaytpointTrackLimit(Transform waypoint, List<IRDSMarker> waypointTrackLimit)
    {
        float magnitude = float.MaxValue;
        float magnitudeTemp = 0;
        int minIndex = 0;
        for (int i = 0; i < waypointTrackLimit.Count - 1; i++)
        {
            Vector3 relativePoint = waypoint.InverseTransformPoint(waypointTrackLimit[i].transform.position);
            magnitudeTemp = relativePoint.magnitude;
            if (magnitudeTemp < magnitude)
            {
                magnitude = magnitudeTemp;
                minIndex = i;

            }

        }
        return minIndex;

    }



    /// <summary>
    /// For start index i, stores the horizontal (x, z) length along the next five segments and the
    /// straight horizontal distance to the waypoint five ahead, both wrapping past the end. Example
    /// on a straight with spacing 2: arc 10 and chord 10, so the chord drops to 9.9999 to keep it
    /// below the arc for GetRadius. The arc is added into the array, so entries must start at zero.
    /// </summary>
    private void GetDistanceOfSegments(int i, List<Transform> Waypoints)
    {
        int k = i;
        int j = i;
        int z = (i + 1);
        if (z >= Waypoints.Count)
        {
            z = 0;
        }
        // An out-of-range start index wraps to 0.
        if (i >= Waypoints.Count)
        {
            i = 0;
            k = i;
        }
        if (j >= Waypoints.Count)
        {
            j = 0;
        }

        for (int x = 0; x < 5; x++)
        {
            SegmentArcLengths[k] += UnityEngine.Vector2.Distance(new UnityEngine.Vector2(Waypoints[i].transform.position.x, Waypoints[i].transform.position.z), new UnityEngine.Vector2(Waypoints[z].transform.position.x, Waypoints[z].transform.position.z));

            // j trails z so that after five steps it holds the index five ahead of the start.
            j = z;
            i++;
            z++;
            if (z >= Waypoints.Count)
            {
                z = 0;
            }
            if (i >= Waypoints.Count)
            {
                i = 0;
            }
        }
        if (k < IsCurveSegment.Length)
        {
            IsCurveSegment[k] = true;
            SegmentChordLengths[k] = UnityEngine.Vector2.Distance(new UnityEngine.Vector2(Waypoints[k].transform.position.x, Waypoints[k].transform.position.z), new UnityEngine.Vector2(Waypoints[j].transform.position.x, Waypoints[j].transform.position.z));
            if (SegmentArcLengths[k] <= SegmentChordLengths[k])
            {
                SegmentChordLengths[k] = (SegmentArcLengths[k] - 0.0001f);
            }
        }
    }

    /// <summary>
    /// For a waypoint whose slope is DOWN, walks forward, wrapping, until it reaches a waypoint
    /// marked STR, summing per step the z-y plane and x-y plane distances. The chord uses the same
    /// measure from the start to where the walk ended. HillArcLengths and HillChordLengths must be
    /// allocated before the call.
    /// </summary>
    private void GetDistanceOfSegmentsHill(int i)
    {
        int k = i;
        int j = i;
        int z = (i + 1);

        if (z >= RacingLineWaypoints.Count)
        {
            z = 0;
        }
        if (i >= RacingLineWaypoints.Count)
        {
            i = 0;
        }
        if (j >= RacingLineWaypoints.Count)
        {
            j = 0;
        }
        int x = 0;
        if (SegmentSlopes[j] == "DOWN")
        {
            while (SegmentSlopes[i] != "STR")
            {
                HillArcLengths[k] += UnityEngine.Vector2.Distance(new UnityEngine.Vector2(RacingLineWaypoints[i].transform.position.z, RacingLineWaypoints[i].transform.position.y), new UnityEngine.Vector2(RacingLineWaypoints[z].transform.position.z, RacingLineWaypoints[z].transform.position.y)) +
                    UnityEngine.Vector2.Distance(new UnityEngine.Vector2(RacingLineWaypoints[i].transform.position.x, RacingLineWaypoints[i].transform.position.y), new UnityEngine.Vector2(RacingLineWaypoints[z].transform.position.x, RacingLineWaypoints[z].transform.position.y));

                j = z;
                i++;
                z++;
                if (z >= RacingLineWaypoints.Count)
                {
                    z = 0;
                }
                if (i >= RacingLineWaypoints.Count)
                {
                    i = 0;
                }
                x++;
            }

            HillChordLengths[k] = UnityEngine.Vector2.Distance(new UnityEngine.Vector2(RacingLineWaypoints[k].transform.position.z, RacingLineWaypoints[k].transform.position.y), new UnityEngine.Vector2(RacingLineWaypoints[j].transform.position.z, RacingLineWaypoints[j].transform.position.y)) +
                    UnityEngine.Vector2.Distance(new UnityEngine.Vector2(RacingLineWaypoints[k].transform.position.x, RacingLineWaypoints[k].transform.position.y), new UnityEngine.Vector2(RacingLineWaypoints[j].transform.position.x, RacingLineWaypoints[j].transform.position.y));
        }
        // Keeps the chord below the arc, as in GetDistanceOfSegments.
        if ((HillArcLengths[k] - HillChordLengths[k]) <= 0)
        {
            HillChordLengths[k] = (HillArcLengths[k] - 0.0001f);
        }
    }

    /// <summary>
    /// Only LFT and RGT count as curves; STR and any other tag do not.
    /// </summary>
    private void GetSegmentIsCurve(int i)
    {
        if (RacingLineWaypoints[i].tag == "LFT" || RacingLineWaypoints[i].tag == "RGT")
        {

            IsCurveSegment[i] = true;
        }
        else
        {
            IsCurveSegment[i] = false;
        }

    }

    /// <summary>
    /// Estimates a turning radius per waypoint by treating its five-segment stretch as a circular
    /// arc: for arc s and chord c with half-angle x, c / s = sin(x) / x and the radius is s / 2x.
    /// Afterwards each run of left or right tags is eased toward its tightest radius.
    /// </summary>
    private float[] GetRadius(List<Transform> Waypoints, int numsegment, float[] segmentDistance, float[] segmentDistanceC)
    {

        float[] radius = new float[numsegment];
        for (int i = 0; i < Waypoints.Count; i++)
        {
            float s = segmentDistance[i];

            // D stays below 1 because of the chord guard in GetDistanceOfSegments.
            float D = segmentDistanceC[i] / s;
            float NewAngle = 0;

            float[] x = new float[7];
            // The start guess comes from sin(x) / x ≈ 1 - x² / 6, followed by six Newton steps on
            // sin(x) - D·x. Example: a quarter circle gives D ≈ 0.9003 and a start of 0.773, and
            // it converges to x ≈ 0.785; with s = 10 the radius is 10 / 1.571 ≈ 6.37. Straights
            // give a large radius.
            x[0] = Mathf.Sqrt(6 - (6 * D));
            float[] y = new float[7];
            y[0] = Mathf.Cos(x[0]);
            for (int j = 1; j < 7; j++)
            {
                x[j] = x[j - 1] - ((Mathf.Sin(x[j - 1]) - (D * x[j - 1])) / (y[j - 1] - D));
                y[j] = Mathf.Cos(x[j]);
            }
            NewAngle = 2 * x[6];

            radius[i] = s / NewAngle;

        }
        // Index 0 copies index 1; for the pit line, index 0 never gets an arc length, so its own
        // ratio would be 0 / 0.
        radius[0] = radius[1];

        for (int i = 0; i < Waypoints.Count; i++)
        {

            if (Waypoints[i].tag == "RGT" || Waypoints[i].tag == "LFT")
            {
                int i2 = i;
                int curveLenght = 0;
                int numberAdjust = 0;
                int numberMin = 0;
                float minValue = float.MaxValue;

                // Walks the run of waypoints sharing this tag, wrapping and capped at numsegment,
                // and notes where the smallest radius lies.
                while (Waypoints[i].tag == Waypoints[i2].tag && curveLenght < numsegment)
                {
                    curveLenght++;
                    if (radius[i2] < minValue)
                    {
                        minValue = radius[i2];
                        numberMin = i2;
                        numberAdjust++;
                    }

                    i2 += 1;
                    if (i2 >= Waypoints.Count)
                    {
                        i2 = 0;
                    }
                }
                // A minimum before i means the run wrapped, so the easing covers i to the end and
                // then 0 up to the minimum.
                if (numberMin < i)
                {
                    int corregirDist = 0;

                    for (int x = i; x < RacingLineWaypoints.Count; x++)
                    {
                        // Each radius before the minimum moves halfway toward it. Example: radii
                        // 40, 30 and 20 become 30, 25 and 20.
                        radius[x] = radius[x] - ((radius[x] - radius[numberMin]) * 0.5f);





                        corregirDist++;
                    }
                    for (int x2 = 0; x2 < numberMin; x2++)
                    {
                        radius[x2] = radius[x2] - ((radius[x2] - radius[numberMin]) * 0.5f);




                        corregirDist++;
                    }
                }
                else
                {
                    int corregirDist = 0;

                    for (int x = i; x < numberMin; x++)
                    {
                        radius[x] = radius[x] - ((radius[x] - radius[numberMin]) * 0.5f);
                        corregirDist++;
                    }

                }


                // Jumps past the run; the loop's own increment adds one more.
                i = i + curveLenght;
            }

        }

        return radius;
    }

    /// <summary>
    /// Copies each racing waypoint's IRDSSpeedLimits.Hj into radiusHill1; every waypoint must carry
    /// that component, as RacingLine waypoints do. Index 0 takes index 1's value.
    /// </summary>
    private void GetRadiusHill()
    {
        radiusHill1 = new float[RacingLineWaypoints.Count];
        int i = 0;

        foreach (Transform waypoint in RacingLineWaypoints)
        {
            radiusHill1[i] = waypoint.GetComponent<IRDSSpeedLimits>().Hj;
            i++;
        }
        radiusHill1[0] = radiusHill1[1];
    }

    /// <summary>
    /// Angle of the second waypoint in the first one's local x-y plane, shifted by 90 degrees: a
    /// point straight to the local right gives 0, and one straight above gives -90.
    /// </summary>
    private float GetForwardAngle(Transform waypointFirst, Transform waypointSecond)
    {
        var relativePoint = waypointFirst.InverseTransformPoint(waypointSecond.position);
        float myAngleDegress = ((Mathf.Atan2(relativePoint.x, relativePoint.y) * Mathf.Rad2Deg) - 90);
        return myAngleDegress;
    }
    /// <summary>
    /// Running total where entry i includes the segment from i to i + 1, so entry 0 is the first
    /// segment's length and the last entry is the whole lap, closing segment included. Example:
    /// three waypoints 5 apart in a loop give 5, 10 and 15. Each distance is measured in the local
    /// space of waypoint i.
    /// </summary>
    private void GetSegmentDistanceFromStart()
    {

        SegmentDistanceFromStart1 = new float[RacingLineWaypoints.Count];

        float totalDistance = 0;
        int tempWaypoint = 0;

        for (int i = 0; i < RacingLineWaypoints.Count; i++)
        {
            tempWaypoint += 1;
            if (tempWaypoint >= RacingLineWaypoints.Count)
            {
                tempWaypoint = 0;
            }
            totalDistance += (RacingLineWaypoints[i].InverseTransformPoint(RacingLineWaypoints[tempWaypoint].position)).magnitude;
            SegmentDistanceFromStart1[i] = totalDistance;
        }
    }


    /// <summary>
    /// Rebuilds PitLine_Track as a spline that leaves the racing line at PitStartWaypoint, runs
    /// through the pit markers and rejoins at PitEndWaypoint, then fills the shared arc and chord
    /// arrays for it. RacingLineWaypoints must be current and both indexes in range.
    /// </summary>
    private void GetWaypointsPits()
    {

        IRDSManager controllerManager = FindObjectOfType(typeof(IRDSManager)) as IRDSManager;


        DestroyImmediate(GameObject.Find("PitLine_Track"));

        GameObject WaypointContainer = new GameObject("PitLine_Track");
        WaypointContainer.transform.parent = controllerManager.transform;


        // Allocated even when no spline is built.
        radiusPit1 = new float[PitSegmentCount];

        Transform[] pitMarkers = PitMarkerRoot.GetComponentsInChildren<Transform>();
        // Element 0 of pitMarkers is PitMarkerRoot itself.
        if (pitMarkers.Length > 2)
        {
            for (int i = 1; i < pitMarkers.Length; i++)
            {

                if (i + 1 < pitMarkers.Length)
                {
                    pitMarkers[i].transform.LookAt(pitMarkers[i + 1]);
                }
            }
            // Interp passes through every control point except the first and last, so doubling
            // each end makes the curve start exactly on the start waypoint and end on the end
            // waypoint. Slot 1 is then overwritten by the start, so the root copied there is not
            // used. Example: 6 transforms give 8 control points and 5 sections.
            ControlPoints = new Vector3[pitMarkers.Length + 2];

            for (int i = 0; i < pitMarkers.Length - 1; i++)
            {
                ControlPoints[i + 1] = pitMarkers[i].position;
            }


            ControlPoints[0] = RacingLineWaypoints[PitStartWaypoint].position;
            ControlPoints[1] = RacingLineWaypoints[PitStartWaypoint].position;
            ControlPoints[ControlPoints.Length - 1] = RacingLineWaypoints[PitEndWaypoint].position;
            ControlPoints[ControlPoints.Length - 2] = RacingLineWaypoints[PitEndWaypoint].position;
            createPoints(PitSegmentCount, ControlPoints, WaypointContainer.transform, false);

            Transform[] CenterWaypointReference2 = WaypointContainer.GetComponentsInChildren<Transform>();
            PitLineWaypoints = new List<Transform>();

            for (int i = 1; i < CenterWaypointReference2.Length; i++)
            {

                PitLineWaypoints.Add(CenterWaypointReference2[i].transform);
            }


            for (int i = 1; i < CenterWaypointReference2.Length; i++)
            {

                if (i + 1 < PitLineWaypoints.Count)
                {
                    PitLineWaypoints[i].transform.LookAt(PitLineWaypoints[i + 1]);
                }

            }
            // createPoints never samples t = 1, so the last pit waypoint stops short of the end
            // and is turned toward the racing waypoint it rejoins.
            PitLineWaypoints[PitLineWaypoints.Count - 1].transform.LookAt(RacingLineWaypoints[PitEndWaypoint]);
            PitLineWaypoints[0].transform.LookAt(PitLineWaypoints[1]);

            // Replaces the racing-line arrays, which ProcessTrackData has already used for
            // radius1.
            SegmentArcLengths = new float[PitSegmentCount];
            SegmentChordLengths = new float[PitSegmentCount];
            // Starts at 1, leaving index 0 at zero; distances are horizontal, so grounding
            // afterwards does not change them.
            for (int i = 1; i < PitLineWaypoints.Count; i++)
            {
                GetDistanceOfSegments(i, PitLineWaypoints);
                GetWaypointsDistance(PitLineWaypoints[i]);
            }
        }



    }
    /// <summary>
    /// Samples numSegments waypoints at evenly spaced t = i / numSegments; t never reaches 1, so a
    /// looped spline does not repeat its start point. Example: 1000 samples over 10 sections give
    /// 100 per section. With addComponent, HK gets the sample's section, matching Interp's choice,
    /// and Hk its overall index.
    /// </summary>
    private void createPoints(int numSegments, Vector3[] pts, Transform parent, bool addComponent)
    {
        for (int i = 0; i < numSegments; i++)
        {
            float t = (float)i / (float)numSegments;

            int waypointIndex = Mathf.Min(Mathf.FloorToInt(t * (float)(pts.Length - 3)), pts.Length - 3 - 1);

            GameObject waypointA = new GameObject("Waypoint_" + i);

            waypointA.transform.position = Interp(t, pts);
            if (parent)
            {
                waypointA.transform.parent = parent;
            }
            if (addComponent)
            {
                waypointA.AddComponent<IRDSSpeedLimits>();

                waypointA.GetComponent<IRDSSpeedLimits>().HK = waypointIndex;
                waypointA.GetComponent<IRDSSpeedLimits>().Hk = i;
            }
        }

    }
    /// <summary>
    /// Same sampling, but Hk counts samples within the current section, and each marker's Fn.y ends
    /// as the last Hk of the section it starts plus one, for GetTrackLimits to read. Example: 1000
    /// samples over 10 sections give section 0 the Hk values 0 to 99, and marker 0 ends with Fn.y
    /// 100.
    /// </summary>
    private void createPoints(int numSegments, Vector3[] pts, Transform parent, bool addComponent, IRDSMarker[] originalWP)
    {
        int preIndex = 0;
        int j = 0;
        for (int i = 0; i < numSegments; i++)
        {
            float t = (float)i / (float)numSegments;

                    int waypointIndex  = Mathf.Min(Mathf.FloorToInt(t * (float)(pts.Length - 3)), pts.Length - 3 - 1);
            
            // The counter resets when the section changes; preIndex holds the previous sample's
            // section.
            if (waypointIndex != preIndex) {
				j = 0;

			}

			GameObject waypointA = new GameObject ("Waypoint_"+i);
			waypointA.transform.position = Interp (t, pts);
		if (parent) {
			waypointA.transform.parent = parent;
		}
		if (addComponent) {
			waypointA.AddComponent<IRDSSpeedLimits> ();
				waypointA.GetComponent<IRDSSpeedLimits> ().HK = waypointIndex;
				waypointA.GetComponent<IRDSSpeedLimits> ().Hk = j;
			originalWP [waypointIndex].Fn.y = j + 1;
		}
		j++;
	 if(waypointIndex != preIndex){
		j = 0;
    }
		preIndex = waypointIndex;
	}

}

}
