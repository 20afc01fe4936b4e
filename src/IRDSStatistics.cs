/*
 * Drives a racing HUD: at start it collects every car controller whose inputs report a drivetrain,
 * builds one GUI slot per car, and hides the HUD until the car camera has a target. Each running
 * frame, Update runs the start countdown until canRace becomes true, sorts the driver list by race
 * position, and refreshes the player's position counter and lap time. Every updateInterval seconds
 * it also refreshes the lap counter and redraws the ranking list and minimap markers, pairing
 * sorted drivers with GUI slots by list index. Static fields hold race state that other classes
 * read, and Start resets canRace and totalLaps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//! @ingroup iRDSMainGroup
//! Statistics
public class IRDSStatistics : MonoBehaviour
{
    //variables**************************************
    public bool playerStatsActive = true; //!player stats enabled
    public bool positionActive = true;//!position enabled
    public bool lapActive = true; //!lap enabled
    public bool lapTimesActive = true; //!lap times enabled
    public bool miniMapsActive = true; //!mini-maps enabled
    public bool showCustomNames = true;
    public bool showDriverNames; //! car names enabled
    public bool showElapsedTime; //! elapsed time enabled
    public bool showLapNumbers; //! lap numbers enabled
    public bool showPositionMarker = false;

    /// <summary>
    /// Every car in the race that has a drivetrain. Update re-sorts it in place each frame, so its
    /// order is the current ranking and index i is rank i+1.
    /// </summary>
    private List<IRDSCarControllerAI> drivers;
    /// <summary>
    /// One child GameObject per driver, each holding a GUITexture minimap marker and a GUIText
    /// ranking line. Slots match drivers by list index, so a slot shows whichever car holds that
    /// rank, and the list must stay the same length as drivers.
    /// </summary>
    private List<GameObject> driverObjects = new List<GameObject>();
    /// <summary>
    /// Static, so it is shared by every instance and read through GetTotalLaps. Start overwrites it
    /// with defaultTotalLaps.
    /// </summary>
    public static int totalLaps = 5; //! current total laps
    public int defaultTotalLaps = 5; //! total laps to be set when race starts


    /// <summary>
    /// Time.time of the last throttled HUD refresh, compared against updateInterval in Update.
    /// </summary>
    private float updateStartTime;
    /// <summary>
    /// Extra user-defined labels. createNewTexturesAndLabels places them, and activateGUI and
    /// deactivateGUI toggle them.
    /// </summary>
    [SerializeField]
    public IRDSStatistics.IRDSLabels[] newLabels;
    /// <summary>
    /// Extra user-defined textures, handled the same way as newLabels.
    /// </summary>
    [SerializeField]
    public IRDSStatistics.IRDSTextures[] newTextures;
    public bool newLabAndTexturesInitialized = false;

    public AudioClip countdownClip;

    public UnityEngine.Color opponentColor;
    public UnityEngine.Color playerColor;

    public GUITexture minimapTexture;

    public Texture2D pitStopTexture;
    public Texture2D runningTexture;
    /// <summary>
    /// Multipliers applied to minimapX and minimapY when placing the minimap rectangle and its
    /// markers.
    /// </summary>
    public float minimapPixelWidth = 762; //! fixed size
    public float minimapPixelHeight = 510; //! fixed size
    public float minimapWidth = 200;
    public float minimapHeight = 200;
    public float minimapRangeX = 500;
    public float minimapRangeY = 500;
    /// <summary>
    /// Marker edge length in reference pixels, scaled by guiScale when drawn. It is halved into
    /// halfMarkerSize so each marker is centred on its car's map point.
    /// </summary>
    public float markerSize = 10;
    private float halfMarkerSize;
    /// <summary>
    /// Multipliers applied to rankingX and rankingY when placing ranking lines.
    /// </summary>
    public float rankingPixelWidth = 762;
    public float rankingPixelHeight = 510;
    public float rankingWidth = 200;
    public float rankingHeight = 200; 
    /// <summary>
    /// Left edge of the minimap in screen pixels: screen width minus the scaled minimap width. Set
    /// in Start and EditorUpdate.
    /// </summary>
    private float minimapX;
    private float rankingX;
    private float minimapY;
    private float rankingY;
    public IRDSCarCamera carCamera; 

    /// <summary>
    /// Time.time captured in Start. The countdown and the post-start hint timer both measure from
    /// it, so the count starts when the component starts, not when the camera gets a target.
    /// </summary>
    public static float raceTimer = 0f;
    public float updateInterval = 0.2f;
    /// <summary>
    /// Seconds since the last throttled refresh, recomputed every running frame.
    /// </summary>
    public static float updateElapsed = 0f;

    public AudioClip startClip;

    private AudioSource countdownSource;
    private AudioSource startSource;

    public Font opponentFont;
    public int opponentFontSize;

    public Transform anchorTransform;

    /// <summary>
    /// Scratch fields that timeFormat overwrites on each call.
    /// </summary>
    private int days;
    private int hours;
    private int minutes;
    private int seconds;
    private int milliseconds;
    private string formattedTime;
    public Vector2 positionCounterOffset;
    public Vector2 positionLabelOffset;

    public Font unusedFont;
    public int positionCounterFontSize;

    public Font positionLabelFont;
    public int positionLabelFontSize;

    public UnityEngine.Color positionCounterColor;
    public UnityEngine.Color positionLabelColor;

    public Vector2 lapCounterOffset;
    public Vector2 lapLabelOffset;
    public GUIText  positionCounter;
    public GUIText positionLabel;

    public GUIText lapCounter;
    public UnityEngine.Color lapCounterColor;
    public GUIText  lapLabel;

    public UnityEngine.Color lapLabelColor;
    public Font unusedCounterFont;

    public int lapCounterFontSize;
    public Font lapLabelFont;

    public int lapLabelFontSize;
    /// <summary>
    /// 1-based rank of currentCar in the sorted drivers list, set by searchMyPosition. It stays 0
    /// until currentCar is found.
    /// </summary>
    private int myPosition;
    public GUIText lapTimeText;
    public int lapTimeFontSize;
    public Font lapTimeFont;

    public UnityEngine.Color lapTimeColor;
    public Vector2 lapTimeOffset;
    /// <summary>
    /// The car whose position, lap and lap time the HUD shows, set from outside through
    /// SetCurrentCar.
    /// </summary>
    static public IRDSCarControllerAI currentCar;
    /// <summary>
    /// False during the countdown. startRace sets it true at the go second, after which Update no
    /// longer runs the countdown.
    /// </summary>
    public static bool canRace = false;
    public static float raceStartTime = 0f;

    /// <summary>
    /// Last second value from the countdown, or from the post-start hint timer in Update.
    /// </summary>
    private int countdownSeconds;
    /// <summary>
    /// Screen width divided by a 1500-pixel reference width; all sizes and font sizes are
    /// multiplied by it. For example, a 1920-pixel screen gives 1.28, so font size 20 becomes
    /// FloorToInt(25.6) = 25.
    /// </summary>
    private float guiScale;
    private float screenWidth;
    private float screenHeight;
    /// <summary>
    /// Makes activateGUI run only once, on the first countdown frame where the camera has a target.
    /// </summary>
    private bool guiActivated;

    public string goText = "Race!";
    /// <summary>
    /// When this is zero and the scene has an active terrain, the minimap spans the terrain's size.
    /// Otherwise x is the world x extent and y is the world z extent.
    /// </summary>
    public Vector2 terrainSize = new Vector2(0, 0);
    public bool reverseCountDown = true;
    /// <summary>
    /// Second value from the previous startRace call; a beep plays only when the second changes.
    /// </summary>
    public int lastCount;

    /// <summary>
    /// Number of counted seconds before the go moment, which comes when the rounded elapsed second
    /// equals startCounterTime + 1.
    /// </summary>
    public int startCounterTime = 3;
    public string laptimeText = "Lap time: ";

    //! Returns true if can change car
    static public bool GetCanRace()
    {
        return canRace;
    }
    //! Sets true if can change car
    static public void SetCanRace(bool flag)
    {
        canRace = flag;
    }

    //! Get current car
    /*!\return object with car controller ai */
    static public IRDSCarControllerAI GetCurrentCar()
    {
        return currentCar;
    }

    //! Set current car
    /*!\param car object with car controller ai  */
    static public void SetCurrentCar(IRDSCarControllerAI car)
    {
        currentCar = car;
    }

    //! Returns car camera
    /*!\return reference to car camera object*/
    public IRDSCarCamera GetCarCamera()
    {
        return carCamera;
    }

    //! Gets total laps
    /*!\return total laps */
    static public int GetTotalLaps()
    {
        return totalLaps;
    }

    //Gets active;
    //! Gets the players stats active state
    /*!\return true if stats is active */
    public bool GetPlayerStatsActive()
    {
        return playerStatsActive;
    }
    //! Gets position active state
    /*!\return true if position is active */
    public bool GetPositionActive()
    {
        return positionActive;
    }
    //! Gets lap ative state
    /*!\return true if lap is active*/
    public bool GetLapActive()
    {
        return lapActive;
    }
    //! Gets lap time active state
    /*!\return true if lap time is active*/
    public bool GetLapTimesActive()
    {
        return lapTimesActive;
    }
    //! Gets mini map active state
    /*!\return true if mini map is active*/
    public bool GetMiniMapsActive()
    {
        return miniMapsActive;
    }
    //Sets active
    //! Sets player status active
    /*!\param active true or false*/
    public void SetPlayerStatsActive(bool active)
    {
        playerStatsActive = active;
    }
    //! Sets position active
    /*!\param active true or false*/
    public void SetPositionActive(bool active)
    {
        positionActive = active;
    }
    //! Sets lap active
    /*!\param active true or false*/
    public void SetLapActive(bool active)
    {
        lapActive = active;
    }
    //! Sets lap time active
    /*!\param active true or false*/
    public void SetLapTimesActive(bool active)
    {
        lapTimesActive = active;
    }
    //! Sets mini map active
    /*!\param active true or false*/
    public void SetMiniMapsActive(bool active)
    {
        miniMapsActive = active;
    }

    //! Gets all player and ai drivers
    /*!\return array with IRDSCarControllerAI objects*/
    public IRDSCarControllerAI[] GetAllDrivers()
    {
        // Returns a copy in the ranking order of the latest sort.
        return drivers.ToArray();
    }

    //! Adds new opponent to race
    /*!\param newOpp car object ref*/
    public void AddOpponent(IRDSCarControllerAI newOpp)
    {
        // Cars without a drivetrain are ignored, matching the filter in Start. An added car also
        // gets a new display slot, so driverObjects stays as long as drivers.
        if (newOpp.GetCarInputs().GetDrivetrain() != null)
        {
            drivers.Add(newOpp);
            AddOneOpponentVars();
        }
    }
    //! Removes an opponent from race
    /*!\param Opp car object */
    public bool RemoveOpponent( IRDSCarControllerAI Opp)
    {
        // Slots belong to ranks rather than to cars, so removing a driver destroys the last
        // display slot.
        bool r = drivers.Remove(Opp);
        RemoveOpponentVars();

        return r;
    }
    //! Gets the race position of a car
    /*!\param carToFind car object */
    public int GetCarPosition(IRDSCarControllerAI carToFind)
    {
        // Reads the rank that drawPlayersStats writes during the throttled refresh, so it can
        // trail the per-frame sort by up to updateInterval.
        return carToFind.racePosition;
    }
    //! Initialization
    private void Start()
    {
        // Screen size is cached here and later read by every layout method; only EditorUpdate
        // changes it afterwards.
        guiScale = Screen.width / 1500f;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // Static race state outlives the scene, so it is reset here.
        canRace = false;
        totalLaps = defaultTotalLaps;

        // Both sources are created stopped and played later by startRace. Linear rolloff, combined
        // with the 150000 max distance set in CreateAudioSource, keeps them near full volume.
        startSource = CreateAudioSource(startClip, false, 1f, false);
        countdownSource = CreateAudioSource(countdownClip, false, 1f, false);
        startSource.rolloffMode = AudioRolloffMode.Linear;
        countdownSource.rolloffMode = AudioRolloffMode.Linear;
        // Anchors are measured from the bottom-left corner. For example, at 1500 pixels wide
        // guiScale is 1, so minimapX = 1500 - 200 = 1300.
        minimapX = (Screen.width - minimapWidth * guiScale);
        minimapY = (Screen.height - minimapHeight * guiScale);
        rankingX = (Screen.width - rankingWidth * guiScale);
        rankingY = (Screen.height - rankingHeight * guiScale);

        // Only cars present when Start runs are found here; later cars must be added with
        // AddOpponent.
        IRDSCarControllerAI[] sceneDrivers = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];

        drivers = new List<IRDSCarControllerAI>();
        foreach (IRDSCarControllerAI item in sceneDrivers)
        {
           if(item.GetCarInputs().GetDrivetrain() != null) drivers.Add(item);
        }

        // Must follow the filling of drivers, because it creates one display slot per driver.
        getOpponentsVars();
        // Both timers start at the same moment; raceTimer drives the countdown.
        updateStartTime = TimerStart();
        raceTimer = TimerStart();

        // Requires an IRDSCarCamera in the scene, because its hint text serves as the countdown
        // display.
        carCamera = FindObjectOfType(typeof(IRDSCarCamera)) as IRDSCarCamera;
        carCamera.HintText.enabled = false;
        createMinimap();

        // All HUD elements are built and then hidden; activateGUI shows the enabled ones once the
        // camera has a target.
        createNewTexturesAndLabels();
        createPositionGUI();
        createLapGUI();
        createLapTime();

        deactivateGUI();
        // Set before the first Update, which is when drawPlayersStats first reads it.
        halfMarkerSize = markerSize / 2;
    }

    //! Updates statistics
    private void Update()
    {
        // Nothing here runs while timeScale is 0, during the camera's initial view, or in free
        // camera mode. Because raceTimer is based on Time.time, the countdown's elapsed time still
        // grows while the initial view is shown.
        if (Time.timeScale != 0 && !IRDSCarCamera.ShowInitialView &&!carCamera.freeCamera)
        {
            //countdown
            if (!canRace)
            {
                // The countdown only runs once the camera follows a car.
                if (carCamera.Target != null)
                {
                    countdownSeconds = startRace(countdownSeconds);
                }
                if (carCamera.Target)
                {
                    if (!guiActivated)
                    {
                        guiActivated = true;
                        activateGUI();
                    }
                }
            }
            else
            {
                // After the start, the same rounded elapsed second hides the hint once it passes
                // startCounterTime + 1, so goText stays visible for about one second.
                countdownSeconds = Mathf.RoundToInt(getEllapsedTime(raceTimer)) % 60;
                if (countdownSeconds > startCounterTime+1){
                    carCamera.HintText.enabled = false;
                }

            }

            updateElapsed = getEllapsedTime(updateStartTime);

            // Sorting every frame keeps the list in ranking order for the position counter below,
            // which reads list order.
            drivers.Sort(new System.Comparison<IRDSCarControllerAI>( compareOppPosition));
            // The lap counter and ranking are rebuilt only every updateInterval seconds, while the
            // position counter and lap time refresh every frame.
            if (updateElapsed > updateInterval)
            {
                updateStartTime = TimerStart();
                // Requires both a camera target and a current car, since GetLap reads currentCar.
                if (carCamera.Target && currentCar) GetLap();
                if (playerStatsActive) drawPlayersStats();
            }
            GetPosition();
            if (canRace) GetLapTime();
        }
       
    }

    //! Start race
    /*!
    \param sec2 countdown in seconds
    \return countdown in seconds
    */
    private int startRace (int sec2)
    { 
        carCamera.HintText.enabled = true; 
        float ellapsedTime = getEllapsedTime(raceTimer);
        // Elapsed time since Start, rounded to whole seconds and wrapped at 60. With
        // startCounterTime 3 and reverseCountDown: second 0 is hidden, seconds 1 to 3 show 3, 2,
        // 1, and second 4 shows goText and starts the race.
        int sec = Mathf.RoundToInt(ellapsedTime) % 60;
        if (reverseCountDown)
        {
            carCamera.HintText.text = Convert.ToString( 1 + startCounterTime - sec);
        }
        else
        {
            carCamera.HintText.text = Convert.ToString(sec);
        }
        // At the go moment every driver gets the same start time, so all lap and total times share
        // one zero.
        if (sec == startCounterTime + 1)
        {
            if (!startSource.isPlaying) startSource.Play();
            carCamera.HintText.text = goText;
            canRace = true;
            raceStartTime = Time.time;
            foreach (IRDSCarControllerAI player in drivers)
            {
                player.SetStartTime(raceStartTime); //time zero for all players
            }
        }
        else if (sec > startCounterTime + 2)
        {
            carCamera.HintText.enabled = true;
        }
        else if (sec < 1)
        {
           // Second 0 is hidden, so the first number appears about one second after Start.
           carCamera.HintText.enabled = false;

        }
        else if (sec >= 1)
        {
            carCamera.HintText.enabled = true;
        }

        // Beeps on each new second except the go second, where startSource plays instead.
        if (lastCount != sec && sec != startCounterTime + 1)
        {
            countdownSource.Play();

        }
        lastCount = sec;
        
        // Stored into countdownSeconds by Update.
        return sec;
    }
    //! Creates minimap GUItexture
    public void createMinimap()
    {
        // A GUITexture at the viewport origin with zero scale uses its pixelInset as an absolute
        // pixel rectangle, so placement and size come entirely from the inset.
        minimapTexture.transform.position = new UnityEngine.Vector3(0, 0, minimapTexture.transform.position.z);
        minimapTexture.transform.localScale = Vector3.zero;

        // Position is the anchor times the pixel-width and pixel-height multipliers; size is the
        // reference size times guiScale.
        minimapTexture.pixelInset = new Rect(minimapX * minimapPixelWidth, minimapY * minimapPixelHeight, minimapWidth * guiScale, minimapHeight * guiScale);
    }

    //! Creates textures and labels based on user values
    public void createNewTexturesAndLabels()
    {
        // Offsets are fractions of the cached screen size. For example, OffSetX 0.5 on a
        // 1920-pixel screen puts the left edge at 960, and width and height are reference pixels
        // scaled by guiScale.
        if (newTextures.Length != 0)
        {
            //create and set textures
            foreach (IRDSTextures texture in newTextures)
            {
                if (texture.active)
                {
                    texture.guiTexture.enabled = true;
                    texture.guiTexture.transform.position = new UnityEngine.Vector3(0, 0, texture.guiTexture.transform.position.z);
                    texture.guiTexture.transform.localScale = Vector3.zero;

                    texture.guiTexture.pixelInset = new Rect(screenWidth * texture.OffSetX, screenHeight * texture.OffSetY, texture.width * guiScale, texture.height * guiScale);
                }
                else
                {
                    texture.guiTexture.enabled = false;
                }
            }
        }

        if (newLabels.Length != 0)
        {
            //create and set labels
            foreach (IRDSLabels label in newLabels)
            {
                if (label.active)
                {
                    label.guitext.enabled = true;
                    label.guitext.transform.position = new UnityEngine.Vector3(0, 0, label.guitext.transform.position.z);
                    label.guitext.transform.localScale = Vector3.zero;
                    label.guitext.fontSize = Mathf.FloorToInt(label.fontSize * guiScale);

                    // Colour is applied only in play mode, so a call from the editor positions and
                    // sizes labels without recolouring them.
                    if (Application.isPlaying)
                    {
                        label.guitext.material.color = label.color;
                    }
                    // Position fractions are multiplied by the cached screen size to get pixels
                    // from the bottom-left corner.
                    label.guitext.pixelOffset = new UnityEngine.Vector2(screenWidth * label.position.x, screenHeight * label.position.y);
                }
                else
                {
                    label.guitext.enabled = false;
                }
            }
        }
    }

    //! Creates lap time
    public void createLapTime()
    {
        lapTimeText.transform.position = new UnityEngine.Vector3(0, 0, lapTimeText.transform.position.z);
        lapTimeText.transform.localScale = Vector3.zero;
        lapTimeText.fontSize = Mathf.FloorToInt(lapTimeFontSize * guiScale);

        if (Application.isPlaying)
        {
            lapTimeText.guiText.material.color = lapTimeColor;
        }
        lapTimeText.guiText.pixelOffset = new UnityEngine.Vector2(screenWidth * lapTimeOffset.x, screenHeight * lapTimeOffset.y);
    }
    //! Gets lap time
    private void GetLapTime()
    {
        // Measured from the current car's own start time, so currentCar must be set once canRace
        // is true.
        lapTimeText.guiText.text = laptimeText + timeFormat(Time.time - currentCar.GetStartTime());
    }
    //! Gets positions
    private void GetPosition()
    {
        searchMyPosition();
        // Shown as rank over field size, for example 2/6.
        positionCounter.text = Convert.ToString(myPosition) + "/" + Convert.ToString(drivers.Count);
    }

    //! Gets current car position
    public int GetCurrentCarPosition()
    {
        return myPosition;
    }

    //! Gets total time in seconds
    public float GetCurrentCarTotalTime()
    {
        // Returns 0 when no current car is set.
        if (currentCar)
        {
            return currentCar.GetTotalTime();
        }
        return 0;
    }
    //! Gets total time in format hh:mm:ss:miliseconds
    public string GetCurrentCarTotalTimeString()
    {
        if (currentCar)
        {
            return timeFormat(currentCar.GetTotalTime());
        }
        return timeFormat(0);
    }
    //! Gets end race state of the current car
    public bool GetCurrentCarEndRace()
    {
        if (currentCar)
        {
           return currentCar.GetEndRace();
            
        }
        return false;
    }

    //! Creates position labels
    public void createPositionGUI()
    {
        positionLabel.transform.position = new UnityEngine.Vector3(0, 0, positionLabel.transform.position.z);
        positionLabel.transform.localScale = Vector3.zero;
        positionLabel.fontSize = Mathf.FloorToInt(positionLabelFontSize * guiScale);
        positionLabel.font = positionLabelFont;

        if (Application.isPlaying)
        {
            positionLabel.material.color = positionLabelColor;
        }
        positionLabel.pixelOffset = new UnityEngine.Vector2(positionLabelOffset.x * screenWidth, positionLabelOffset.y * screenHeight);
        positionLabel.alignment = TextAlignment.Left;

        positionCounter.transform.position = new UnityEngine.Vector3(0, 0, positionCounter.transform.position.z);
        positionCounter.transform.localScale = Vector3.zero;
        positionCounter.fontSize = Mathf.FloorToInt(positionCounterFontSize * guiScale);

        if (Application.isPlaying)
        {
            positionCounter.material.color =positionCounterColor;
        }
        positionCounter.alignment = TextAlignment.Left;
        positionCounter.pixelOffset = new UnityEngine.Vector2( positionCounterOffset.x * screenWidth, positionCounterOffset.y * screenHeight);
    }

    //! Gets laps
    private void GetLap()
    {
        lapCounter.text = Convert.ToString(currentCar.GetLap()) + "/" + Convert.ToString(totalLaps);
    }
    //! Creates lap labels
    public void createLapGUI()
    {
        lapLabel.transform.position = new UnityEngine.Vector3(0, 0, lapLabel.transform.position.z);
        lapLabel.transform.localScale = Vector3.zero;
        lapLabel.fontSize = Mathf.FloorToInt(lapLabelFontSize * guiScale);
        lapLabel.font = lapLabelFont;
        if (Application.isPlaying)
        {
            lapLabel.material.color = lapLabelColor;
        }
        lapLabel.pixelOffset = new UnityEngine.Vector2(lapLabelOffset.x * screenWidth, lapLabelOffset.y * screenHeight);
        lapLabel.alignment = TextAlignment.Left;

        lapCounter.transform.position = new UnityEngine.Vector3(0, 0, lapCounter.transform.position.z);
        lapCounter.transform.localScale = Vector3.zero;
        lapCounter.fontSize = Mathf.FloorToInt(lapCounterFontSize * guiScale);
        if (Application.isPlaying)
        {
            lapCounter.material.color = lapCounterColor;
        }
        lapCounter.pixelOffset = new UnityEngine.Vector2(lapCounterOffset.x * screenWidth, lapCounterOffset.y * screenHeight);
        lapCounter.alignment = TextAlignment.Left;
    }

    //! Gets map position
    private float GetMapPos(float pos, float mapSize, float sceneSize)
    {
        return (pos * mapSize) / sceneSize;
    }

    //! Comparisson to place cars in position
    private int compareOppPosition(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        // Two finished cars are ranked by lower total time. Otherwise cars compare by ascending
        // GetPosition value, which drawPlayersStats lowers for finished cars so that they sort
        // ahead.
        if (x.GetEndRace() && y.GetEndRace())
        {          
            return x.GetTotalTime().CompareTo(y.GetTotalTime());
        }
        return x.GetPosition().CompareTo(y.GetPosition());
    }
    //! Comparisson to place cars in total time
    private int compareOppTotalTime(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        return x.GetTotalTime().CompareTo(y.GetTotalTime());
    }

    //! Draw the positions of players in the screen
    private void drawPlayersStats()
    {
        // index is both the rank minus one and the driverObjects slot. offset moves each ranking
        // line down by one scaled font height.
        int index = 0;
        int offset = 0;

        foreach (IRDSCarControllerAI player in drivers)
        {
            
            // Writes the rank back into the car, where GetCarPosition reads it.
            player.racePosition = index + 1;
            float mapX = 0;
            float mapY = 0;

            // World x and z are scaled to minimap pixels. For example, x 250 on a 500-wide terrain
            // with a 200-pixel map at guiScale 1 gives 100.
            if (UnityEngine.Terrain.activeTerrain && terrainSize.magnitude == 0)
            {
                mapX = GetMapPos(player.transform.position.x, (minimapWidth * guiScale), UnityEngine.Terrain.activeTerrain.terrainData.size.x);
                mapY = GetMapPos(player.transform.position.z, (minimapHeight * guiScale), UnityEngine.Terrain.activeTerrain.terrainData.size.z);
            }
            else
            {
                mapX = GetMapPos(player.transform.position.x, (minimapWidth * guiScale), terrainSize.x);
                mapY = GetMapPos(player.transform.position.z, (minimapHeight * guiScale), terrainSize.y);
            }
            // Shifts by half a marker so the marker is centred on the point, then adds the
            // minimap's own corner.
            float markerX = mapX - halfMarkerSize * guiScale + minimapX * minimapPixelWidth;
            float markerY = mapY - halfMarkerSize * guiScale + minimapY * minimapPixelHeight;

            string title = "";
            // Title parts are added in this order, each only if enabled: custom name, object name
            // without "(Clone)", lap, elapsed time. A separator is added only when the title is
            // already non-empty.
            if (showCustomNames)
            {
                title = player.al;
            }           
            if (showDriverNames)
            {
                if (title.Length > 0)
                {
                    title = title + " - " + player.transform.name.Replace("(Clone)", "");
                }
                else
                {
                    title = player.transform.name.Replace("(Clone)", "");
                }
            }
            if (showLapNumbers)
            {
                if (title.Length > 0)
                {
                    title = title + "  Lap " + player.GetLap() + "/" + totalLaps.ToString();
                }
                else
                {
                    title = "Lap " + player.GetLap() + "/" + totalLaps.ToString();
                }
            }
            if (showElapsedTime)
            {
                if (title.Length > 0)
                {
                    title = title + "  " + timeFormat(player.GetEllapsedTime());
                }
                else
                {
                    title = timeFormat(player.GetEllapsedTime());
                }
            }
            if (miniMapsActive)
            {
                // The marker switches to pitStopTexture whenever the car's aB input flag is set.
                if (drivers[index].GetCarInputs().aB == false)
                {
                    driverObjects[index].guiTexture.texture = runningTexture;
                }
                else
                {
                    driverObjects[index].guiTexture.texture = pitStopTexture;
                }
                driverObjects[index].guiTexture.pixelInset = new Rect(markerX, markerY, markerSize * guiScale, markerSize * guiScale);
            }

            // A finished car's position value is lowered by (index - count) * 1000; for example,
            // index 0 of 4 drivers subtracts 4000. This places it ahead of unfinished cars in
            // compareOppPosition, and the subtraction repeats on every refresh.
            if (player.GetEndRace())
            {
                player.SetPosition(player.GetPosition() + (index - drivers.Count) * 1000);
            }

            // Once the current car finishes, lines switch to a results view: custom name, object
            // name, and total time, or "..." for cars still racing. These lines are drawn at half
            // the normal x.
            if (currentCar && currentCar.GetEndRace() )
            {
                title = player.al + " - " + player.transform.name.Replace("(Clone)", "") + "  -  " + (player.GetEndRace() ? timeFormat(player.GetTotalTime()) : "...");
               
                // In the results view the player colour follows the camera target; in the racing
                // view it follows currentCar.
                if (carCamera.Target.gameObject.GetInstanceID() == player.gameObject.GetInstanceID())
                {
                    driverObjects[index].guiText.material.color = playerColor;
                }
                else
                {
                    driverObjects[index].guiText.material.color = opponentColor;
                }
                driverObjects[index].guiText.pixelOffset = new Vector2((rankingX * rankingPixelWidth) * 0.5f, (rankingY * rankingPixelHeight) + offset);

                // A "P" prefix marks cars whose inputs report going to the pits.
                if (player.GetCarInputs().GetGoPits())
                {
                    driverObjects[index].guiText.text = ("P" + (index + 1) + ".  " + title);
                }
                else
                {
                    driverObjects[index].guiText.text = (index + 1) + ".  " + title;
                }
                index++;
                offset -= Mathf.FloorToInt(opponentFontSize * guiScale); ;
            } //draw stats
            else
            {
                if (currentCar && player!= null && (currentCar.gameObject.GetInstanceID() == player.gameObject.GetInstanceID()))
                {
                    driverObjects[index].guiText.material.color = playerColor;
                }
                else
                {
                    driverObjects[index].guiText.material.color = opponentColor;
                }
                driverObjects[index].guiText.pixelOffset = new Vector2(rankingX * rankingPixelWidth ,(rankingY * rankingPixelHeight) + offset);
                if (player.GetCarInputs().GetGoPits())
                {
                    driverObjects[index].guiText.text = ("P" + (index + 1) + ".  " + title);
                }
                else
                {
                    driverObjects[index].guiText.text = (index + 1) + ".  " + title;
                }
                index++;
                offset -= Mathf.FloorToInt(opponentFontSize * guiScale); ;
            }
        }
    }
    //! Converts a given time in seconds to a time format
    /*!\param ellapsedTime in seconds*/
    /*!\return string with the time format in the form hh:mm:ss:miliseconds*/
    private string timeFormat(float ellapsedTime)
    {

        // TotalDays and TotalHours are truncated to whole units, while minutes, seconds and
        // milliseconds are TimeSpan components. When the whole-hour count is 0 the result is
        // minutes:seconds:milliseconds, so 75.25 seconds gives "01:15:250"; otherwise five fields
        // are written.
        TimeSpan time = TimeSpan.FromSeconds(ellapsedTime);
        days = Mathf.FloorToInt((float)Math.Truncate(time.TotalDays));
        hours = Mathf.FloorToInt((float)Math.Truncate(time.TotalHours));
        minutes = time.Minutes;
        seconds = time.Seconds;
        milliseconds = time.Milliseconds;
        if (days == 0)
        {
            formattedTime = string.Format("{0:00}:{1:00}:{2:00}:{3:00}", hours, minutes, seconds, milliseconds);
        }
        if (hours == 0)
        {
            formattedTime = string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
        }
        else
        {
            formattedTime = string.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:00}", days, hours, minutes, seconds, milliseconds);
        }
        return formattedTime;
    }


    //! Creates variables of all oppponents
    private void getOpponentsVars()
    {
        // Runs once from Start. Slot i is named Driver#i and parented to this object, so it is
        // destroyed along with it.
        for (int i = 0; i < drivers.Count; i++)
        {
            driverObjects.Add(new GameObject());
            driverObjects[i].transform.position = Vector3.zero;
            driverObjects[i].transform.localScale = Vector3.zero;
            driverObjects[i].AddComponent("GUITexture");
            driverObjects[i].AddComponent("GUIText");
            driverObjects[i].guiText.fontSize = Mathf.FloorToInt(opponentFontSize * guiScale);
            driverObjects[i].guiText.font = opponentFont;
            driverObjects[i].name = "Driver#" + i;
            driverObjects[i].transform.parent = transform;
        }

    }
    //! Creates variables of ONE oppponent
    private void AddOneOpponentVars()
    {

        driverObjects.Add(new GameObject());
        // The new slot takes the last index, matching the driver just appended.
        int i = driverObjects.Count - 1;
        driverObjects[i].transform.position = Vector3.zero;
        driverObjects[i].transform.localScale = Vector3.zero;
        driverObjects[i].AddComponent("GUITexture");
        driverObjects[i].AddComponent("GUIText");
        driverObjects[i].guiText.fontSize = Mathf.FloorToInt(opponentFontSize * guiScale);
        driverObjects[i].guiText.font = opponentFont;
        driverObjects[i].name = "Driver#" + i;
        driverObjects[i].transform.parent = transform;
        

    }

    //! Remove variables of ONE oppponent
    private void RemoveOpponentVars()
    {
        // Destroy takes effect at the end of the frame, but the slot leaves the list at once.
        Destroy(driverObjects[driverObjects.Count - 1]);
        driverObjects.RemoveAt(driverObjects.Count - 1);
        
    }

    //! Gets time start
    private float TimerStart()
    {
        return Time.time;
    }
    //! Gets elllapsed time
    private float getEllapsedTime(float startTime)
    {
        return Time.time - startTime;
    }

    //! Searches my current position
    private void searchMyPosition()
    {
      
     // Linear scan of the sorted list for currentCar's transform, yielding its 1-based index. If
     // the car is absent, myPosition keeps its previous value.
     int position = 1;   
     foreach (IRDSCarControllerAI car in drivers)
     {
       
         if (car && currentCar !=null && car.transform == currentCar.transform)
         {
             myPosition = position;
             break;
         }
         position++;
     }
    }

    //! Creates audio source
    /*!
        \param clip audio clip
        \param loop true to loop ,false to not loop
        \param volume volume of audioclip
        \param play =true to play, false to not play
    */
    /*!\return audio source*/
    private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play)
    {
        // The source is a child placed at this object's origin, so it moves with this object.
        GameObject source = new GameObject("audio");
        source.transform.parent = transform;
        source.transform.localPosition = Vector3.zero;
        source.transform.localRotation = Quaternion.identity;
        source.AddComponent(typeof(AudioSource));

        source.audio.clip = clip;
        source.audio.loop = loop;
        source.audio.volume = volume;
        source.audio.maxDistance = 150000;

        if (play)
        {
            source.audio.Play();
        }
        else
        {
            source.audio.Stop();
        }

        return source.audio;
    }

    //! Updates editors stuff
    public void EditorUpdate(Vector2 sceneScreen)
    {
        // Same derivation as Start, but from a given scene-view size, so layout methods that read
        // these fields lay out the HUD for that size.
        guiScale = sceneScreen.x / 1500f;
        screenWidth = sceneScreen.x;
        screenHeight = sceneScreen.y;
        minimapX = (sceneScreen.x - minimapWidth * guiScale);
        minimapY = (sceneScreen.y - minimapHeight * guiScale);
        rankingX = (sceneScreen.x - rankingWidth * guiScale);
        rankingY = (sceneScreen.y - rankingHeight * guiScale);
    }
    //! Activates all GUI stuff
    public void activateGUI()
    {
        // Shows only elements whose flags are set and hides the others, so flag changes made
        // before the first camera target take effect here.
        if (miniMapsActive) minimapTexture.enabled = true; else minimapTexture.enabled = false;
        if (positionActive)
        {
            positionLabel.enabled = true;
            positionCounter.enabled = true;
        }
        else
        {

            positionLabel.enabled = false;
            positionCounter.enabled = false;
        }
        if (lapActive)
        {
            lapCounter.enabled = true;
            lapLabel.enabled = true;
        }
        else
        {

            lapCounter.enabled = false;
            lapLabel.enabled = false;
        }
        if (lapTimesActive) lapTimeText.enabled = true; else lapTimeText.enabled = false;
        if (newTextures.Length != 0)
        {
            //set textures
            foreach (IRDSTextures texture in newTextures)
            {
                if (texture.active)
                {
                    texture.guiTexture.enabled = true;
                }
                else
                {
                    texture.guiTexture.enabled = false;
                }
            }
        }
        if (newLabels.Length != 0)
        {
            //set labels
            foreach (IRDSLabels label in newLabels)
            {
                if (label.active)
                {
                    label.guitext.enabled = true;
                }
                else
                {
                    label.guitext.enabled = false;
                }
            }
        }

    }
    //! Deactivate all GUI stuff
    public void deactivateGUI()
    {
        // Hides every HUD element regardless of flags, but leaves the ranking lines and markers in
        // driverObjects untouched.
        minimapTexture.enabled = false;
        positionLabel.enabled = false;
        positionCounter.enabled = false;
        lapCounter.enabled = false;
        lapLabel.enabled = false;
        lapTimeText.enabled = false;
        if (newTextures.Length != 0)
        {
            //disable textures
            foreach (IRDSTextures texture in newTextures)
            {
                texture.guiTexture.enabled = false;
            }
        }
        if (newLabels.Length != 0)
        {
            //disable labels
            foreach (IRDSLabels label in newLabels)
            {
                label.guitext.enabled = false;
            }
        }
    }

    //! Struct defining labels
    [Serializable]
    public class IRDSLabels
    {
        /// <summary>
        /// Read for every entry, active or not, by the create and toggle methods.
        /// </summary>
        public GUIText guitext;
        /// <summary>
        /// Fractions of screen width and height, converted to pixels from the bottom-left corner.
        /// </summary>
        public Vector2 position = Vector2.zero;
        /// <summary>
        /// Reference size, multiplied by guiScale and floored.
        /// </summary>
        public int fontSize = 10;
        public Color color = Color.white;
        public bool active = true;
    }
    //! Struct defining textures
    [Serializable]
    public class IRDSTextures
    {
        /// <summary>
        /// Read for every entry, active or not, by the create and toggle methods.
        /// </summary>
        public GUITexture guiTexture;
        /// <summary>
        /// Fractions of screen size for the lower-left corner of the texture.
        /// </summary>
        public float OffSetX;
        public float OffSetY;
        /// <summary>
        /// Reference pixels, multiplied by guiScale.
        /// </summary>
        public float width = 200;
        public float height = 200;
        public bool active = true;
    }
}
