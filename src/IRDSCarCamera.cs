/*
 * Drives the race camera: an opening fly-over along the racing line, then a chase or fixed mount
 * view on one car, with cycling between cars and mount points. Start gathers every car that has a
 * drivetrain and builds a grid of mount points, one row per car. It also creates a gravity-free
 * rigidbody that FixedUpdate steers through initialRaceView while ShowInitialView holds. When that
 * ends, FixedUpdate switches Target to the chosen car once. LateUpdate then moves the camera from
 * the current Target, HeightOffset, FollowDistance and the damping values. The changeTarget and
 * changeView methods rewrite those values together.
 */
using UnityEngine;
using System.Collections.Generic;

public class IRDSCarCamera : MonoBehaviour {
        #region Initial settings
        /// <summary>
        /// Field-of-view limits for the road camera: the far end of zoomingDistance gets the min
        /// and the closest point gets the max.
        /// </summary>
        public int zoomFactorMin = 5;
        public int zoomFactorMax = 25;
        public int zoomingDistance = 100;
        #endregion

        #region Fields
        /// <summary>
        /// Road camera spots filled by getRoadPoints; NavigateToRoadpoints indexes it, so
        /// RoadCameraActive needs a RoadCamera_Pos object in the scene.
        /// </summary>
        private List<Transform> mTransforms;
        /// <summary>
        /// Static, so the flag is shared by every camera instance and kept after the instance goes
        /// away.
        /// </summary>
        public static bool ShowInitialView = true;
		public Transform Target;
		private Transform startTarget;
		public Transform CameraPivot;
		public bool RoadCameraActive = false;
		public float HeightOffset = 1.0f;
		public float HeightDamping = 3.0f;
		public float RotationDamping = 3.0f;
		public float FollowDistance = 4.0f;
		public LayerMask CollisionMask = (LayerMask)(-1);
		/// <summary>
		/// targetVelocity and farPoint carry a smoothed horizontal copy of the target's velocity
		/// from one LateUpdate to the next.
		/// </summary>
		private Vector3 targetVelocity = Vector3.zero;
		private Vector3 flyVelocity;
		private List<IRDSCarControllInput> cars = new List<IRDSCarControllInput>();
		/// <summary>
		/// Row in mCamPos and index in cars of the car being watched; the two lists stay parallel
		/// because initializeViews rebuilds the grid in cars order.
		/// </summary>
		private int actTargetIndex;
		/// <summary>
		/// Shared by the fly-over, as the next racing-line waypoint, and by NavigateToRoadpoints,
		/// as the nearest road spot.
		/// </summary>
		private int targetPointIndex;
		private int actTargetPointIndex;
		private GameObject mCamGameO;
		private Vector3 slerpOrigin;
		private bool targetInitialized;
		public GUIText HintText;
		private IRDSLevelLoadVariables mLLVars;
		private int actCamIndex;
		/// <summary>
		/// Grid of [car, mount point]; rows are as wide as the car with the most points, so shorter
		/// rows end in null slots.
		/// </summary>
		private IRDSCameraPosition[,] mCamPos;
		/// <summary>
		/// Parallel to cars as it stood in Start; a car without an IRDSObjectDepthPointFinder child
		/// leaves a null slot.
		/// </summary>
		private Transform[] frontWheel_Pos;
		public float delayStartTime;
		public float lastDelayTime;
		public bool freeCamera;
		public bool forceFreeCamera;

		private string[] ViewPositions = new string[]{
			                                      "Driver",
			                                      "ExteriorViewFar",
			                                      "ExteriorViewNear",
			                                      "FrontBumper",
			                                      "Hood",
			                                      "InteriorMiddle",
			                                      "Roof",
			                                      "WheelLeft",
			                                      "WheelRight"
		                                      };

		private Vector3 farPoint = Vector3.zero;
		private Vector3 localVector = Vector3.zero;
		#endregion

        public static void SetInitialView(bool flag) {
            ShowInitialView = flag;
        }

        public static bool GetInitialView() {
            return ShowInitialView;
        }

        public Transform GetTarget() {
			return Target;
		}

		public void ActivateRoadCamera() {
			RoadCameraActive = true;
		}

		public void DeactivateRoadCamera() {		
			RoadCameraActive = false;
		}

		public void AddOpponent(IRDSCarControllInput newOpp) {
			// The car is added only if it has a drivetrain, but the grid is rebuilt either way.
			if(newOpp.GetDrivetrain())
				cars.Add (newOpp);
			initializeViews();
		}

		public bool RemoveOpponent(IRDSCarControllInput Opp) {
			bool returnVal = cars.Remove (Opp);
			// The grid is rebuilt before changeTarget so the new row count matches cars before the
			// index moves.
			initializeViews();
			changeTarget();
			return returnVal; 
		}

		private void Start() {
			if(GameObject.Find("CurrentLevelSettings"))
				mLLVars = GameObject.Find("CurrentLevelSettings").GetComponent<IRDSLevelLoadVariables>();
			// Kept apart from Target because Start points Target at the fly-over object, and
			// FixedUpdate restores this one later.
			startTarget = Target;
			IRDSCarControllInput[] sceneCars = (IRDSCarControllInput[])FindObjectsOfType(typeof(IRDSCarControllInput));
			foreach (IRDSCarControllInput c in sceneCars) {
				if(c.GetDrivetrain())
					cars.Add(c);
			}
			//look where the camera should start!
			if(!startTarget) {
				int i = 0;
				// No loop break, so the last car with aB set becomes the start target; if none has
				// it, the first car is used.
				foreach(IRDSCarControllInput c in cars) {
					if(c.aB) {
						startTarget = c.transform;
						actTargetIndex = i;
					}
					i++;
				}
				if(!startTarget)
					startTarget = cars[0].transform;
			}

			int FW_pos = 0;
			IRDSObjectDepthPointFinder depthFinder;

			frontWheel_Pos = new Transform[cars.Count];
			foreach(IRDSCarControllInput c in cars) {
				if(c.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>()) {
					depthFinder = c.transform.GetComponentInChildren<IRDSObjectDepthPointFinder>();
					frontWheel_Pos[FW_pos] = depthFinder.transform;
				}
				FW_pos++;
			}

			initializeViews();
			getRoadPoints();	
			// Fly-over object: a rigidbody without gravity whose velocity initialRaceView sets
			// directly.
			mCamGameO = new GameObject ();
			mCamGameO.AddComponent<Rigidbody>();
			mCamGameO.rigidbody.useGravity=false;
			if(IRDSWPManager.RacingLineWaypoints!=null) {
				mCamGameO.transform.position = IRDSWPManager.RacingLineWaypoints[0].position;
				Target = mCamGameO.transform;	
				slerpOrigin = Vector3.zero;
				// Primes flyVelocity toward the first waypoint, scaled by 50 as in
				// initialRaceView.
				flyVelocity = Vector3.Slerp(slerpOrigin,Target.InverseTransformPoint(IRDSWPManager.RacingLineWaypoints[targetPointIndex].position), Time.deltaTime)*50f;
				HintText.enabled = false;
			}
			// With the fly-over skipped, the free-camera delay is timed from Start.
			if (!ShowInitialView) {
				lastDelayTime = Time.time;
			}

		}

        private void FixedUpdate() {
            if (ShowInitialView) {
                initialRaceView();
            }
            else if (!targetInitialized && !freeCamera) {
                IRDSStatistics.raceTimer = Time.time;
                Target = startTarget;
                IRDSStatistics.currentCar = Target.GetComponent<IRDSCarControllerAI>();
                targetInitialized = true;
                if (mLLVars)
                    changeView(mLLVars.preferredCameraView);
                if (mCamPos[actTargetIndex, actCamIndex].name != "ExteriorViewFar" && mCamPos[actTargetIndex, actCamIndex].name != "ExteriorViewNear")
                    transform.camera.fieldOfView = 50;
            }
            // Free camera ends once delayStartTime seconds pass after lastDelayTime, unless
            // forceFreeCamera holds it.
            if (freeCamera && Time.time - lastDelayTime > delayStartTime && !forceFreeCamera) {
                freeCamera = false;
            }
        }

		private void LateUpdate() {
			if(!freeCamera || ShowInitialView) {
				// Moves farPoint toward the root rigidbody's velocity at RotationDamping per
				// second and drops the vertical part.
				targetVelocity = Vector3.Lerp(farPoint,(Target.root.rigidbody.velocity),RotationDamping*Time.deltaTime);
				targetVelocity.y = 0;
				farPoint = targetVelocity;

				// At timeScale 0 (paused) the camera stays where it is.
				if(Time.timeScale != 0f) {
					if(RoadCameraActive) {
						// Closeness as 0..1: at 50 units with zoomingDistance 100, camZScale is
						// 0.5 and the field of view is 15; at 100 or more it is 0 and the view
						// uses zoomFactorMin.
						float camZScale =1.0f - Mathf.Clamp01(Target.transform.InverseTransformPoint(this.camera.transform.position).magnitude/zoomingDistance);
						transform.camera.fieldOfView = Mathf.Lerp(zoomFactorMin, zoomFactorMax, camZScale);
						NavigateToRoadpoints();
						transform.LookAt(Target);
					}
					else {
						if(FollowDistance != 0f) {	
							// Speed widens the view: 35 units/s gives 0.5 and a field of view of
							// 63.5; 70 or more gives the full 72.
							float targetAmount = Mathf.Clamp01(Target.root.rigidbody.velocity.magnitude/ 70f);
							transform.camera.fieldOfView = Mathf.Lerp (55, 72, targetAmount);
							float wantedRotationAngle = Target.eulerAngles.y;
							float wantedHeight = Target.position.y + this.HeightOffset;
							float currentRotationAngle = transform.eulerAngles.y;
							float currentHeight = transform.position.y;
							currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, RotationDamping * Time.deltaTime);
							currentHeight = Mathf.Lerp (currentHeight, wantedHeight, HeightDamping * Time.deltaTime);
							Quaternion currentRotation = Quaternion.Euler (0.0f, currentRotationAngle, 0.0f);
							// Only yaw is damped: the camera sits FollowDistance behind the target
							// along the smoothed heading, then its height is replaced with the
							// damped height.
							transform.position = Target.position;
							transform.position -= currentRotation * Vector3.forward * FollowDistance;
							Vector3 temp = transform.position;
							temp.y = currentHeight;
							transform.position = temp;
							transform.LookAt (Target);
						} else {
							transform.camera.fieldOfView = 50;
							transform.position = mCamPos[actTargetIndex, actCamIndex].transform.position;
							transform.rotation = mCamPos[actTargetIndex, actCamIndex].transform.rotation;
						}
					}
				}
			}
		}

		public void changeTarget() {
			if (actTargetIndex < cars.Count - 1)
				actTargetIndex++;
			else
				actTargetIndex = 0;
            // An empty slot on the new row (a car with fewer mount points) moves on through
            // changeView to a filled one.
            if (!mCamPos[actTargetIndex, actCamIndex])
                changeView();
			HeightOffset = mCamPos [actTargetIndex, actCamIndex].heightOffset;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
            FollowDistance = mCamPos[actTargetIndex, actCamIndex].followDistance;
            RotationDamping = mCamPos[actTargetIndex, actCamIndex].rotationDamping;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
			// Exterior views follow the car body; every other mount makes the mount point itself
			// the target.
			Target = (mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewFar" || mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewNear") ? cars [actTargetIndex].transform : mCamPos [actTargetIndex, actCamIndex].transform;			
			IRDSStatistics.currentCar = cars [actTargetIndex].GetComponent<IRDSCarControllerAI>();
		}


		public void ChangeToPlayerCar() {
			// Steps forward from the car after the current one, visiting each car once; the
			// current car is checked last.
			for(int i = 0; i<cars.Count; i++) {
				if(actTargetIndex < cars.Count - 1)
					actTargetIndex++;
				else
					actTargetIndex = 0;    
				if(cars[actTargetIndex].GetCarPilot()) {
					if (!mCamPos[actTargetIndex, actCamIndex])
			            changeView();
					HeightOffset = mCamPos [actTargetIndex, actCamIndex].heightOffset;
					HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
					FollowDistance = mCamPos[actTargetIndex, actCamIndex].followDistance;
					RotationDamping = mCamPos[actTargetIndex, actCamIndex].rotationDamping;
					HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
					Target = (mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewFar" || mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewNear") ? cars [actTargetIndex].transform : mCamPos [actTargetIndex, actCamIndex].transform;
					IRDSStatistics.currentCar = cars [actTargetIndex].GetComponent<IRDSCarControllerAI>();
					return;
				}
			}
		}

		public void changeTarget(int instanceID) {
			// Scans one full circle starting after the current car; with no match, cars.Count
			// steps bring actTargetIndex back to where it began and nothing else changes.
			for(int i=0;i<cars.Count; i++) {
				if (actTargetIndex < cars.Count - 1)
					actTargetIndex++;
				else
					actTargetIndex = 0;    
				if (cars [actTargetIndex].GetInstanceID () == instanceID) {
					if (!mCamPos [actTargetIndex, actCamIndex])
						changeView ();
					HeightOffset = mCamPos [actTargetIndex, actCamIndex].heightOffset;
					HeightDamping = mCamPos [actTargetIndex, actCamIndex].heightDamping;
					FollowDistance = mCamPos [actTargetIndex, actCamIndex].followDistance;
					RotationDamping = mCamPos [actTargetIndex, actCamIndex].rotationDamping;
					HeightDamping = mCamPos [actTargetIndex, actCamIndex].heightDamping;
					Target = (mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewFar" || mCamPos [actTargetIndex, actCamIndex].name == "ExteriorViewNear") ? cars [actTargetIndex].transform : mCamPos [actTargetIndex, actCamIndex].transform;
					IRDSStatistics.currentCar = cars [actTargetIndex].GetComponent<IRDSCarControllerAI> ();
					return;
				}
			}
		}

		public void changeTargetbyPosition() {
			IRDSStatistics mStats = (IRDSStatistics)FindObjectOfType(typeof(IRDSStatistics));
			// The forward and backward methods use indices curr and curr-2, one on each side of
			// curr-1; running past either end wraps around.
			int curr = mStats.GetCurrentCarPosition();
			if(curr>mStats.GetAllDrivers().Length-1)
				curr=0;
			changeTarget(mStats.GetAllDrivers()[curr].GetCarInputs().GetInstanceID());
		}

		public void changeTargetbyPositionBackwards() {
			IRDSStatistics mStats = (IRDSStatistics)FindObjectOfType(typeof(IRDSStatistics));
			int curr = mStats.GetCurrentCarPosition()-2;
			if(curr<0)
				curr=mStats.GetAllDrivers().Length-1;
			changeTarget(mStats.GetAllDrivers()[curr].GetCarInputs().GetInstanceID());
		}

		private void getRoadPoints() {
			if(GameObject.Find("RoadCamera_Pos")) {
				Transform[] mTs = GameObject.Find("RoadCamera_Pos").GetComponentsInChildren<Transform>();
				mTransforms = new List<Transform>();
				// Starts at 1 because GetComponentsInChildren includes the parent's own transform,
				// so only the child spots are collected.
				for (int i=1; i<mTs.Length; i++) {
					mTransforms.Add(mTs[i].transform);
				}
			}
		}

		private void NavigateToRoadpoints() {
			float distance = 0.0f;
			float distance2 = float.MaxValue;
			// Distances are measured in the target's local space; the nearest spot wins and ties
			// keep the earlier index.
			for (int i = 0; i<mTransforms.Count; i++) {
				distance = Target.InverseTransformPoint(mTransforms[i].position).magnitude;
				if(distance<distance2) {
					distance2 = distance;
					targetPointIndex = i;
				}
			}
			// The camera jumps only when the nearest spot changes, so it stays put between
			// switches while LookAt follows the car.
			if(actTargetPointIndex!=targetPointIndex)
				transform.position = mTransforms[targetPointIndex].position;
			actTargetPointIndex = targetPointIndex;
		}

		public void initialRaceView() {
			// Any key ends the fly-over and restarts both the race timer and the free-camera
			// delay.
			if (Input.anyKey) {
				ShowInitialView = false;
				lastDelayTime = Time.time;
				IRDSStatistics.raceTimer = Time.time;
			}
			if(IRDSWPManager.RacingLineWaypoints!=null) {
				localVector =  IRDSWPManager.RacingLineWaypoints[targetPointIndex].InverseTransformPoint(Target.position);
				// The next waypoint is steered to once the object is within 15 local units of the
				// current one. The Slerp fraction rises as it closes in: at 10 units with a 0.02 s
				// step it is 100/10*0.02 = 0.2. The +10 on y adds lift.
				if(localVector.magnitude<=15) {
					flyVelocity = Vector3.Slerp(slerpOrigin,Target.InverseTransformPoint(IRDSWPManager.RacingLineWaypoints[targetPointIndex].position), 100/localVector.magnitude*Time.deltaTime)*50f;
				Target.rigidbody.velocity = Target.TransformDirection(new Vector3(flyVelocity.x,flyVelocity.y+10,flyVelocity.z));
					Target.LookAt(IRDSWPManager.RacingLineWaypoints[targetPointIndex].position);
					targetPointIndex++;
					if(targetPointIndex>=IRDSWPManager.RacingLineWaypoints.Count)
						targetPointIndex=0;		
				}
			} else {
				ShowInitialView = false;
			}
		}

		public Transform changeView() {
            // Moves to the next column, wrapping to 0.
            if (actCamIndex < mCamPos.GetLength(1) - 1)
            {
                actCamIndex++;
            }
            else
            {
                actCamIndex = 0;
            }
            // Skips empty slots. A car whose first slot is empty has no mount points, so the car
            // is skipped too. This loops forever if no car has any.
            while (!mCamPos[actTargetIndex, actCamIndex])
            {
                if (!mCamPos[actTargetIndex, 0]) // a car without camera positions: the next car
                    actTargetIndex = actTargetIndex < cars.Count - 1 ? actTargetIndex + 1 : 0;
                if (actCamIndex < mCamPos.GetLength(1) - 1)
                    actCamIndex++;
                else
                    actCamIndex = 0;
            }
            if (mCamPos[actTargetIndex, actCamIndex].name == "ExteriorViewFar" || mCamPos[actTargetIndex, actCamIndex].name == "ExteriorViewNear")
            {
                Target = cars[actTargetIndex].transform;
            }
            else
            {
                Target = mCamPos[actTargetIndex, actCamIndex].transform;
            }
            HeightOffset = mCamPos[actTargetIndex, actCamIndex].heightOffset;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
            FollowDistance = mCamPos[actTargetIndex, actCamIndex].followDistance;
            RotationDamping = mCamPos[actTargetIndex, actCamIndex].rotationDamping;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
            // Mount views use a field of view of 50; chase views replace it in LateUpdate each
            // frame.
            transform.camera.fieldOfView = 50;
            return Target;
        }

        public Transform changeView(string preferred) {
            actCamIndex = 0;
            int i = 0;
            // Child order here matches the order initializeViews stored, so i is the grid column.
            // The last match wins, and with no match column 0 is used.
            IRDSCameraPosition[] cps = cars[actTargetIndex].transform.GetComponentsInChildren<IRDSCameraPosition>();
            foreach (IRDSCameraPosition cp in cps)
            {
                if (cp.transform.name == preferred)
                    actCamIndex = i;
                i++;
            }
            HeightOffset = mCamPos[actTargetIndex, actCamIndex].heightOffset;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
            FollowDistance = mCamPos[actTargetIndex, actCamIndex].followDistance;
            RotationDamping = mCamPos[actTargetIndex, actCamIndex].rotationDamping;
            HeightDamping = mCamPos[actTargetIndex, actCamIndex].heightDamping;
            if (mCamPos[actTargetIndex, actCamIndex].name == "ExteriorViewFar" || mCamPos[actTargetIndex, actCamIndex].name == "ExteriorViewNear")
            {
                return Target = cars[actTargetIndex].transform;
            }
            else
            {
                return Target = mCamPos[actTargetIndex, actCamIndex].transform;
            }
        }

        private void initializeViews()
        {
            int i = 0;
            int j = 0;
            int maxViews = 0;
            IRDSCameraPosition[] mCPs;
            // First pass only finds the widest row. Cars with 3 and 5 mount points give a 2x5 grid
            // whose first row has null slots at columns 3 and 4.
            foreach (IRDSCarControllInput car in cars)
            {
                j = 0;
                mCPs=car.transform.GetComponentsInChildren<IRDSCameraPosition>();
                foreach (IRDSCameraPosition mCP in mCPs)
                {
                    j++;
                    if (j > maxViews)
                        maxViews = j;
                }
                i++;
            }
            mCamPos = new IRDSCameraPosition[cars.Count, maxViews];

            i = 0;
            j = 0;
            foreach (IRDSCarControllInput car in cars)
            {
                j = 0;
                mCPs = car.transform.GetComponentsInChildren<IRDSCameraPosition>();
                foreach (IRDSCameraPosition mCP in mCPs)
                {
                    mCamPos[i, j] = mCP;
                    j++;
                }
                i++;
            }
            if (actCamIndex >= maxViews) // a narrower grid after a removal
                actCamIndex = 0;
        }
}//end class
