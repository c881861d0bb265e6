/*
 * Runs one race scene. Awake spawns the selected car from PersistentData, links its components,
 * places it at the forward or reverse spawn, and sets up the checkpoints, a separate finish
 * object, and the lap and time-limit state. Each frame, UpdateRace runs a delay and then an
 * audible countdown, then follows progress through the start, each checkpoint and the finish while
 * it counts laps and race time. Finishing the last lap or running out of time calls EndRace, which
 * then runs every frame. It brakes the car, waits secondsToWaitAfterRace, and once fills the stats
 * panel, turning points into track points, cash and saved totals.
 */
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class RaceManager : MonoBehaviour
{
	public GameObject carPlaceHolder;
    public GameObject playerCar;
    public GameObject spawnPosition;    
	public GameObject spawnPositionReverse;
    public GameObject waypointContainer;
    public GameObject waypointContainerReverse;
    public GameObject wrongDirection;
	public GameObject raceStatsPanel;
	     		
	public UILabel timer;
    public UILabel counter;	
	public UILabel lapCounter;
	public UILabel timeLeftTimer;

	public string trackName;
	public int numberOfLaps = 1;
	public int timeLimitPerLap;
	public int secondsBeforeCountDown = 2;
	public int countDownSeconds = 3;
	public int secondsToWaitAfterRace = 3;
	public int previousLevelIndex;

	public int currentLap = 1;
	/// <summary>
	/// Awake resizes this to numberOfLaps. Each frame writes the running lap's time into the entry
	/// for currentLap - 1.
	/// </summary>
	public float[] lapTimes = new float[1];
	float timerBefore;
	/// <summary>
	/// Starts at countDownSeconds and runs down through zero to just below -2 during the start.
	/// After a finish, EndRace reuses it as the post-race wait.
	/// </summary>
	public float timerCountDown;
	/// <summary>
	/// Last whole-second value shown by the countdown, the ceiling of timerCountDown. Its default
	/// of 0 is what the first countdown value is compared against.
	/// </summary>
	public int count;
	int oldCount;
	float raceTimer;
	float lapTimer;
	/// <summary>
	/// Seconds left on the final time-limit countdown. It only decreases while that countdown is
	/// shown.
	/// </summary>
	float leftTimer;
	float pointsTimer;
	
	public bool raceStarted;
	public bool raceEnded;
	public bool freerideMode;
	
	CarDynamics cardynamics;	
	PointsManager pointsManager;
	RaceAudioManager raceAudioManager;
	WrongDirectionChecker wrongDirectionChecker;       
	CarCameras carCameras;
	Drivetrain drivetrain;
	
	
	//CheckPoint
	public PersistentData persistentData;
    public CheckPoint startPoint;
    public CheckPoint endPoint;
    public GameObject checkPointsContainer;
    public CheckPoint[] checkPoints;
    public CheckPoint nextCheckPoint;
    /// <summary>
    /// Index into checkPoints of the checkpoint being waited for. Once it reaches
    /// checkPoints.Length, the finish is next.
    /// </summary>
    int checkPointIndex = 0;
    
    
    //SkidMarks
    Skidmarks skidmarks;
    
	string formattedTime; 
	/// <summary>
	/// EndRace is called every frame after the race ends, so this flag keeps the stats panel and
	/// saved values to a single write.
	/// </summary>
	bool persistentDataUpdated = false;
	
    /// <summary>
    /// Finish-time factor applied to the race points. It is set only on a successful finish.
    /// </summary>
    public ObscuredFloat timeMultiplier;

    void Awake()
    {
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        skidmarks = FindObjectOfType(typeof(Skidmarks)) as Skidmarks;
			
        // The car is spawned at the forward spawn point under the placeholder. When a reverse
        // track is chosen, it is moved below.
        playerCar = (GameObject) Instantiate(persistentData.vehiclePrefabs[persistentData.selectedVehicle], spawnPosition.transform.position, spawnPosition.transform.rotation);
        playerCar.transform.parent = carPlaceHolder.transform;
        playerCar.SetActive(true);

        pointsManager = playerCar.GetComponent<PointsManager>();
        raceAudioManager = GetComponent<RaceAudioManager>();
        drivetrain = playerCar.GetComponent<Drivetrain>();
        cardynamics = playerCar.GetComponent<CarDynamics>();
		
		
		//Skidmarks
        if (skidmarks != null)
        {
            cardynamics.skidmarks = skidmarks;
        }
		
        wrongDirectionChecker = playerCar.GetComponent<WrongDirectionChecker>();
        carCameras = playerCar.GetComponent<CarCameras>();
        carCameras.activeCamera = Camera.main;
        cardynamics.SetController(cardynamics.controller.ToString());
        wrongDirectionChecker.waypointContainer = waypointContainer;
		
        if (persistentData != null)
        {
			persistentData.showLeaderBoardOnLevelLoad = false;
	        // Clears the previous track result. Only a successful EndRace writes a new one, so a
	        // failed or abandoned race leaves zero points and an empty time.
	        persistentData.trackPoints = 0;
	        persistentData.trackTime = string.Empty;
            trackName = persistentData.trackName;
			numberOfLaps = persistentData.trackNumberOfLaps;
			freerideMode = persistentData.trackFreerideMode;
            wrongDirectionChecker.freerideMode = freerideMode;
			
            // In reverse mode, wrong-direction checks follow the reverse waypoints, and the car
            // moves to the reverse spawn if one is set.
            if (persistentData.trackInverseDirection)
            {                
                wrongDirectionChecker.waypointContainer = waypointContainerReverse;
                if (spawnPositionReverse != null)
                {
                    playerCar.transform.position = spawnPositionReverse.transform.position;
                    playerCar.transform.rotation = spawnPositionReverse.transform.rotation;
                }
            }
            else
            {
                wrongDirectionChecker.waypointContainer = waypointContainer;
                if (spawnPosition != null)
                {
                    playerCar.transform.position = spawnPosition.transform.position;
                    playerCar.transform.rotation = spawnPosition.transform.rotation;
                }
            }
        }
        timerBefore = secondsBeforeCountDown;
        timerCountDown = countDownSeconds;
        // The counter label stays hidden until the pre-countdown delay has run out.
        if (counter != null)
        {
            counter.gameObject.SetActive(false);
        }
        
        GetCheckPoints();
        // The finish must be a separate object from the start so that its passed flag is
        // independent. When none is set, or it is the start itself, a disabled copy of the start
        // is made at the same place, parent and scale. UpdateRace enables it only after every
        // checkpoint index has been passed.
        if (endPoint == null || endPoint == startPoint)
        {
            if (startPoint != null)
            {
                endPoint = Instantiate(startPoint, startPoint.transform.position, startPoint.transform.rotation) as CheckPoint;
                endPoint.transform.parent = startPoint.transform.parent;
                endPoint.transform.localScale = startPoint.transform.localScale;
                endPoint.gameObject.SetActive(false);
            }
        }
		
		lapTimes = new float[numberOfLaps];        
		currentLap = 1;
        // The race's total limit is timeLimitPerLap * numberOfLaps. The last tenth of it becomes
        // the visible countdown. For example, 60 s per lap over 3 laps gives 180 s: the countdown
        // appears at 162 s with 18 s left, so time runs out at 180 s.
        leftTimer = timeLimitPerLap * numberOfLaps * 0.1f;
    }
    
    void GetCheckPoints()
    {
        if (checkPointsContainer != null)
        {
            // The order of this array, as returned by GetComponentsInChildren under the container,
            // is the order in which UpdateRace waits for the checkpoints.
            CheckPoint[] tempCheckPoints = checkPointsContainer.GetComponentsInChildren<CheckPoint>();
            checkPoints = new CheckPoint[tempCheckPoints.Length];

            int i = 0;
            foreach (CheckPoint checkPoint in tempCheckPoints)
            {
                checkPoints[i] = checkPoint;
                i++;
            }
        }
        else
        {
            // With no container, checkPoints keeps whatever array it already holds.
            Debug.LogWarning("RaceManager: checkPointsContainer object has not been initialized.  (" + transform.name + ")");
        }       
    }
	
    public void EnablePauseMode()
    {
		persistentData.inGame = false;	
        // A time scale of 0 makes Time.deltaTime 0, so the countdown, race, lap and time-limit
        // timers all stop.
        Time.timeScale = 0f;    
        AudioListener.pause = true;    
    }
	
    public void DisablePauseMode()
    {
		// UIManager.Start also calls this, so a scene reloaded after RestartRace or QuitRace runs
		// at normal speed with audio unpaused.
		persistentData.inGame = true;
        Time.timeScale = 1f;    
        AudioListener.pause = false;
    }

    void Update()
    {
        UpdateRace();
    }
    
    void UpdateRace()
    {
        //Race Start - Countdown
        if (counter != null)
        {
            // timerBefore is the delay before the countdown starts. It is set from
            // secondsBeforeCountDown.
            if (timerBefore > 0f)
            {
                timerBefore -= Time.deltaTime;
            }
            else if (timerCountDown >= -2f && raceEnded == false)
            {
                // Count Down
                timerCountDown -= Time.deltaTime;
                counter.gameObject.SetActive(true);

                oldCount = count;
                // With countDownSeconds 3, the ceiling goes 3, 2, 1, then 0 once the timer reaches
                // zero. Each change beeps or shows "GO!". From -1 on, count is negative and
                // nothing changes, so "GO!" stays until the timer drops below -2 and the else
                // branch clears it.
                count = Mathf.CeilToInt(timerCountDown);

                if (oldCount != count)
                {
                    if (count > 0)
                    {
                        counter.text = count + string.Empty;
     
                        if (raceAudioManager != null)
                        {
                            raceAudioManager.raceCountDownSource.PlayOneShot(raceAudioManager.raceCountDown, AudioListener.volume);
                        }
                    }
                    else if (count == 0)
                    {
                        counter.text = "GO!";
                        
                        if (raceAudioManager != null)
                        {
                            raceAudioManager.raceStartSource.PlayOneShot(raceAudioManager.raceStart, AudioListener.volume);
                        }
                    }
                }
            }
            else
            {
                // After a finish, EndRace later in the same frame writes its reason over this
                // empty text.
                counter.text = string.Empty;
            }
        }
        
        // Race has started
        if (timerCountDown <= 0f)
        {
            raceStarted = true;
        }
        
        // Race Process
        if (wrongDirectionChecker != null && startPoint != null && freerideMode == false)
        {
            // Progress counts only while the car goes the right way. Driving the wrong way shows
            // the indicator and pauses the points sound and all checkpoint and finish handling.
            if (wrongDirectionChecker.wrongDirection == false)
            {
                if (wrongDirection != null)
                {
                    wrongDirection.SetActive(false);
                }
                
                //Points
                if (pointsManager.deltaPoints != 0 && raceEnded == false)
                {
                    // While points are changing, a short sound plays at most every 0.075 s of game
                    // time.
                    pointsTimer += Time.deltaTime;
                    if (pointsTimer >= 0.075f)
                    {
                        raceAudioManager.pointsEarnedSource.PlayOneShot(raceAudioManager.pointsEarned, AudioListener.volume);
                        pointsTimer = 0f;
                    }
                }
                
                // Nothing counts until the start is passed. ResetCheckPoints leaves the start's
                // flag set, so later laps begin tracking checkpoints at once.
                if (startPoint.passed == true)
                {
                    // Check Point
                    if (checkPoints.Length > 0 && checkPointIndex < checkPoints.Length)
                    {
                        // At most one index step happens per frame. Null entries are skipped. A
                        // checkpoint passed early is stepped over as soon as the index reaches it.
                        nextCheckPoint = checkPoints[checkPointIndex];
                        if (nextCheckPoint != null)
                        {
                            if (nextCheckPoint.passed == true)
                            {
                                checkPointIndex++;
                            }
                        }
                        else
                        {
                            checkPointIndex++;
                        }
                    }
                    else // Finish
                    {
                        // The finish is enabled only here, once the index has run past every
                        // checkpoint.
                        nextCheckPoint = endPoint;
                        nextCheckPoint.gameObject.SetActive(true);
                    }

                    if (nextCheckPoint == endPoint)
                    {
                        if (nextCheckPoint.passed == true)
                        {
                            // The checkpoint and finish flags stay set after the last lap, so this
                            // calls EndRace again every frame while the car keeps the right
                            // direction. EndRace depends on those repeated calls to run its wait.
                            if (currentLap == numberOfLaps)
                            {
                                timeLeftTimer.gameObject.SetActive(false);
                                EndRace("RACE  ENDED!", true);                                                                
                            }
                            else
                            {
                                // Starting a new lap clears every passed flag, including the
                                // finish, and disables the finish until the checkpoints are
                                // passed, so the next lap has to pass them all again.
                                checkPointIndex = 0;
                                ResetCheckPoints();
                                currentLap++;
                                lapTimer = 0f;
                            }
                        }
                    }
                }
            }
            else
            {
                if (wrongDirection != null)
                {
                    wrongDirection.SetActive(true);
                }
            }
        }
        
        if (raceStarted == true && freerideMode == false)
        {
            if (raceEnded == false)
            {
                raceTimer += Time.deltaTime;
                lapTimer += Time.deltaTime;
                // currentLap is 1-based, so lap 1 writes lapTimes[0].
                lapTimes[currentLap - 1] = lapTimer;

            }           
            // Only when a time limit is set does the countdown have meaning; with timeLimitPerLap
            // 0 it starts at once with leftTimer 0 and ends the race as "TIME UP!".
            // After a finish with time left the count stops, so it cannot end the race again.
            if (raceTimer >= timeLimitPerLap * numberOfLaps * 0.9f && timeLeftTimer != null && (raceEnded == false || leftTimer <= 0f))
            {
                if (leftTimer > 0f)
                {
                    timeLeftTimer.gameObject.SetActive(true);
                    timeLeftTimer.text = FormatTime(leftTimer);
                    leftTimer -= Time.deltaTime;
                }
                else
                {
                    // Time is up. leftTimer is held at 0, so this branch and EndRace repeat every
                    // following frame.
                    timeLeftTimer.gameObject.SetActive(false);
                    EndRace("TIME  UP!", false);
                    leftTimer = 0f;
                }
            }
        }
		
		// In freeride mode raceTimer never advances, so the timer shows 00:00:00.
		formattedTime = FormatTime(raceTimer);        
		
		//Race Timer
        if (timer != null)
        {
            timer.text = formattedTime;
        }
        
        //Hold Clutch
        if (raceStarted == false)
        {			
            cardynamics.carController.externalClutchInput = 1f;
        }
        else
        {
            cardynamics.carController.externalClutchInput = 0f;
        }		
        
        //Lap Counter
        if (lapCounter != null)
        {
            if (freerideMode == false)
            {
                lapCounter.text = currentLap + "/" + numberOfLaps;
            }
            else
            {
                lapCounter.text = "N/A";
            }
        }
        
    }
    // Race Over - Stop Engine
    private void EndRace(string reason, bool success)
    {		
		// Stops the car for good: the automatic gearbox and auto reverse are turned off, throttle
		// is set to 0 and brake to 1. A mobile controller gets these values through its own input
		// fields.
		drivetrain.automatic = false;	
		cardynamics.carController.autoReverse = false;
		
		if (cardynamics.carController is MobileCarController)
		{
			((MobileCarController)cardynamics.carController).NGUIThrottleInput = 0f;
			((MobileCarController)cardynamics.carController).NGUIBrakeInput = 1f;
		}
		else
		{
			cardynamics.carController.throttleInput = 0f;
			cardynamics.carController.brakeInput = 1f;
		}

		// Sets the flag on both this manager and the car's PointsManager.
		raceEnded = pointsManager.raceEnded = true;

		counter.text = reason;
		counter.gameObject.SetActive(true);

		// The start countdown stopped just below -2, so the first call restarts timerCountDown at
		// secondsToWaitAfterRace. Later calls count it down and do not reset it again, since the
		// value never goes below -1. For example, with a wait of 3, the stats appear about 3 s
		// after the end.
		if (timerCountDown < -1f)
        {
            timerCountDown = secondsToWaitAfterRace;
        }

        if (timerCountDown > 0f)
        {
            timerCountDown -= Time.deltaTime;
        }
        else if (persistentData != null && persistentDataUpdated == false)
        {
            // After the wait, the panel is filled and the results saved once. The reason label is
            // hidden from then on.
            counter.gameObject.SetActive(false);
            persistentDataUpdated = true;

            RaceStatsManager raceStatsManager = raceStatsPanel.GetComponent<RaceStatsManager>();
            raceStatsPanel.SetActive(true);
            raceStatsManager.trackName.text = "Race Statistics for " + trackName;
            
            if (success == true)
			{
				// Half the total time limit is par. For example, with a 180 s limit, finishing in
				// 90 s gives 1.0, in 60 s gives 1.5, and in 120 s gives 0.75.
				timeMultiplier = timeLimitPerLap * numberOfLaps * 0.5f / raceTimer;			
                
				// Cash comes from the unscaled points by integer division: 4500 points give 22.
				ObscuredInt tempCash = (int)pointsManager.totalPoints / 200;
				
				// For example, 4500 points at a multiplier of 0.75 give 3375 track points, which
				// are added to the running total.
				persistentData.trackPoints = (int)( (int)pointsManager.totalPoints * (float)timeMultiplier ) ;
				
				persistentData.totalPoints += persistentData.trackPoints;		
				// The difference made by the multiplier: positive shows as a bonus and negative as
				// a penalty. In the example above it is -1125.
				ObscuredInt extraPoints =  persistentData.trackPoints - (int)pointsManager.totalPoints;

                persistentData.trackTime = formattedTime;

                persistentData.cash += tempCash;
				persistentData.showLeaderBoardOnLevelLoad = true;
				
                // Cash and total points are saved under the PlayerPrefs keys "cash" and
                // "totalPoints".
                PlayerPrefs.SetInt("cash", (int)persistentData.cash);
                PlayerPrefs.SetInt("totalPoints", (int)persistentData.totalPoints);			
		
				PlayerPrefs.Save();

				raceStatsManager.raceTime.text = formattedTime + ((int)extraPoints < 0 ? " (Slow Race Penalty: " + extraPoints + " Points)" : " (Fast Race Bonus: " + extraPoints + " Points)");
				raceStatsManager.racePoints.text = persistentData.trackPoints + " (Best Combo X" + pointsManager.bestCombo + ")";
				raceStatsManager.totalPoints.text = persistentData.totalPoints.ToString();
				raceStatsManager.cashEarned.text = tempCash + "$ (Total: " + persistentData.cash + "$)";
				raceStatsManager.longestDrift.text = RoundTo(pointsManager.bestDriftTime, 1) + " secs";
				// The drift speed is taken as km/h. Dividing by 1.609344 gives mph.
				raceStatsManager.topDriftSpeed.text = Mathf.Round(persistentData.UnitKmh == true ? pointsManager.bestDriftSpeed : pointsManager.bestDriftSpeed / 1.609344f) + (persistentData.UnitKmh == true ? " Kmh" : " MPH");
				raceStatsManager.biggestDriftAngle.text = RoundTo(pointsManager.bestDriftAngle, 1) + " degrees";
				
                // Proximity is scaled as metres: times 1000 for millimetres or times 39.37 for
                // inches. A value of 0 shows as "-".
                if (persistentData.UnitKmh == true)
                {
                    //Kmh
                    raceStatsManager.closestDriftToWall.text = (pointsManager.bestProximity != 0f ? Mathf.Round(pointsManager.bestProximity * 1000f) + " mm" : "-");                    
                }
                else
                {
                    //Mph
                    raceStatsManager.closestDriftToWall.text = (pointsManager.bestProximity != 0f ? RoundTo(pointsManager.bestProximity * 39.37f, 2) + " inches" : "-");                    
                }
			}
			else
			{
				// A time-up ends with no points, cash or PlayerPrefs change, and no leaderboard on
				// the next load.
				ObscuredInt tempCash = 0;
				persistentData.showLeaderBoardOnLevelLoad = false;							
				
                raceStatsManager.raceTime.text = "-";
                raceStatsManager.racePoints.text = "-";
                raceStatsManager.totalPoints.text = "-";
                raceStatsManager.cashEarned.text = tempCash + "$ (Total: " + persistentData.cash + "$)";
                raceStatsManager.longestDrift.text = "-";
                raceStatsManager.topDriftSpeed.text = "-";
                raceStatsManager.biggestDriftAngle.text = "-";
                raceStatsManager.closestDriftToWall.text = "-";
			}            
        }

    }
	    
	
	void AndroidShareContent()
    {       
    }
	
    public void RestartRace()
    {
        AudioListener.pause = true;
        // Reloads the current level with audio paused. The reloaded UIManager.Start calls
        // DisablePauseMode, which unpauses audio and restores the time scale.
        Application.LoadLevel(Application.loadedLevel);
    }
	
    public void QuitRace()
    {		
		AudioListener.pause = true;			
		Application.LoadLevel(previousLevelIndex);        
    }
    
    /// <summary>
    /// Clears every checkpoint and the finish and disables the finish. The start's flag is left as
    /// it is. endPoint must exist, which Awake ensures whenever a startPoint is set.
    /// </summary>
    void ResetCheckPoints()
    {
        foreach (CheckPoint checkPoint in checkPoints)
        {
            if (checkPoint != null)
            {
                checkPoint.passed = false;
            }
        }
        endPoint.passed = false;
        endPoint.gameObject.SetActive(false);
        nextCheckPoint = null;
    }
    
    /// <summary>
    /// Three two-digit fields: minutes, seconds and hundredths, e.g. 75.5 gives "01:15:50".
    /// </summary>
    public string FormatTime(float time)
    {
        // Time is truncated to whole hundredths. Minutes are not capped, so an hour shows as
        // "60:00:00".
        int intTime = (int) (time * 100.0f);
        int minutes = intTime / 6000;
        int seconds = (intTime % 6000) / 100;
        int hundredths = (intTime % 100);

	    string result =
		    ((minutes < 10) ? "0" + minutes : "" + minutes) + ":" +
		    ((seconds < 10) ? "0" + seconds : "" + seconds) + ":" +
		    ((hundredths < 10) ? "0" + hundredths : "" + hundredths);

        return result; 
    }
    
	/// <summary>
	/// Rounds to the given number of decimals. For example, precision 2 uses 100, so 3.14159 gives
	/// 3.14. A precision of 0 or less rounds to a whole number.
	/// </summary>
	float RoundTo(float value, int precision)
	{
		int tempPrec = 1;
	    for(int i = 1; i <= precision ; i++ )
	    {
	        tempPrec *= 10;
	    }
	    return Mathf.Round( value * tempPrec )/ tempPrec;	
	}
	
}
