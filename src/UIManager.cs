/*
 * Starts the race scene and applies player options to the HUD and car. Start clears any pause,
 * then either plays the intro with the race, car, cameras and minimap hidden, or starts the race
 * at once. A touch or click during the intro also starts the race. StartRace reactivates
 * everything, hands this scene's HUD labels to the car's PointsManager and NGUIDashBoard, and then
 * applies PersistentData settings. Pressing Escape pauses through RaceManager and shows the pause
 * menu.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public RaceManager raceManager;
    public MiniMapManager miniMapManager;
    
	public GameObject NGUICamera;
    public GameObject pauseMenu;
	public GameObject shiftButtons;
	public GameObject leftRightButtons;
	public GameObject handbrakeButton;
	public GameObject handbrakeRightButton;
	public GameObject sliderControls;
	public GameObject buttonControls;
	public GameObject raceStatsPanel;

	public GameObject introSequence;
	
	public UILabel speedLabel;
	public UISprite RPM_Sprite;
	public UILabel gearLabel;
	
	public UILabel totalPointsLabel;
	public UILabel partialPointsLabel;	
	
	public UILabel driftAngleLabel;
	
	NGUIDashBoard nguiDashBoard;
	Arcader arcader;
	Drivetrain drivetrain;	
    CarDynamics cardynamics;
    PointsManager pointsManager;
	
	public PersistentData persistentData;
	
	/// <summary>
	/// True while the intro plays. Update starts the race on the first touch or click.
	/// </summary>
	public bool sequenceIsPlaying;
	
	Camera mainCamera;

	void Start()
    {
        // Resets time scale and audio, which RestartRace and QuitRace may have left paused.
        raceManager.DisablePauseMode();
        mainCamera = Camera.main;
        
		if (introSequence != null)
		{
            StartSequence();
		}
		else
		{	
            StartRace();
		}
    }
	

    /// <summary>
    /// Disabling the RaceManager object stops its Update, so the countdown and timers wait until
    /// StartRace.
    /// </summary>
    void StartSequence()
    {
		sequenceIsPlaying = true;
		introSequence.SetActive(true);
        // playerCar already exists here because RaceManager.Awake spawned it before any Start ran.
        raceManager.playerCar.gameObject.SetActive(false);		
		raceManager.gameObject.SetActive(false);
		mainCamera.gameObject.SetActive(false);
		miniMapManager.gameObject.SetActive(false);
        
		if (NGUICamera != null)
        {
            NGUICamera.SetActive(false);
        }
    }
    
    void StartRace()
    {
        sequenceIsPlaying = false;
		if (introSequence != null)
		{
			introSequence.SetActive(false);
		}		
		raceManager.gameObject.SetActive(true);
        raceManager.playerCar.gameObject.SetActive(true);		
		mainCamera.gameObject.SetActive(true);
		miniMapManager.gameObject.SetActive(true);
		
        if (NGUICamera != null)
        {
            NGUICamera.SetActive(true);
        }
		
		drivetrain = raceManager.playerCar.GetComponent<Drivetrain>();				
        cardynamics = raceManager.playerCar.GetComponent<CarDynamics>();
		arcader = raceManager.playerCar.GetComponent<Arcader>();
        pointsManager = raceManager.playerCar.GetComponent<PointsManager>();
		// The car is spawned in each scene, so the HUD labels are linked to its components here
		// rather than in the car prefab.
		pointsManager.totalPointsLabel = totalPointsLabel;
		pointsManager.partialPointsLabel = partialPointsLabel;
		pointsManager.driftAngleLabel = driftAngleLabel;
		
        nguiDashBoard = raceManager.playerCar.GetComponent<NGUIDashBoard>();
		nguiDashBoard.speedLabel = speedLabel;
		nguiDashBoard.RPM_Sprite = RPM_Sprite;
		nguiDashBoard.gearLabel = gearLabel;		
		
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
		
        if (persistentData != null)
        {
            ApplyOptions();
        }
    }

    void ApplyOptions()
    {
        if (arcader != null)
        {
            // Higher difficulty lowers the assist. For example, difficulty 0 gives 2, 0.5 gives 1,
            // and 1 gives 0.
            arcader.overallStrength = (1.0f - persistentData.difficulty) * 2f;
        }
        
        // For example, a sensitivity of 0 gives a multiplier of 2, 0.5 gives 4, and 1 gives 6.
        cardynamics.carController.steerInputMultiplier = (persistentData.steerSensivity + 0.5f) * 4f;

        if (nguiDashBoard != null)
        {            
            if (persistentData.UnitKmh == true)
            {
                nguiDashBoard.speedUnit = NGUIDashBoard.Unit.kmh;
            }
            else
            {
                nguiDashBoard.speedUnit = NGUIDashBoard.Unit.mph;
            }
            // SetUnit is called after speedUnit changes so the dashboard uses the new unit.
            nguiDashBoard.SetUnit();
        }
        
		//Transmission
        if (shiftButtons != null)
        {
            // The gearbox mode is applied only when shift buttons exist. Manual mode shows them
            // and turns automatic shifting off.
            if (persistentData.transmissionManual == true)
            {                
				shiftButtons.SetActive(true);
                drivetrain.automatic = false;
            }
            else
            {				
				shiftButtons.SetActive(false);
                drivetrain.automatic = true;
            }
        }

		//Basic Button
        if (leftRightButtons != null)
        {    
		    // A direct cast, so the controller must be a MobileCarController here, or an
		    // InvalidCastException is thrown.
		    MobileCarController mobileCarController = (MobileCarController)cardynamics.carController;
		        
			// Button steering shows the left and right buttons with the right-side handbrake. Tilt
			// steering hides them, shows the other handbrake and turns on accelerometer steering.
			if (persistentData.steerTilt == false)
            {
                leftRightButtons.SetActive(true);
                handbrakeButton.SetActive(false);
				handbrakeRightButton.SetActive(true);
                mobileCarController.accelerometerSteer = false;
            }
            else
            {
                leftRightButtons.SetActive(false);
                handbrakeButton.SetActive(true);
                handbrakeRightButton.SetActive(false);
                mobileCarController.accelerometerSteer = true;
            }
        }
		
		//Slider-Button
		if (sliderControls != null)
        {
            if (persistentData.throttleSlider == true)
            {
                // The right handbrake sits at local y 60 above the throttle slider, or at 228 with
                // button controls.
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 60, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(true);
                buttonControls.SetActive(false);
            }
            else
            {
                handbrakeRightButton.transform.localPosition = new Vector3(handbrakeRightButton.transform.localPosition.x, 228, handbrakeRightButton.transform.localPosition.z);
                sliderControls.SetActive(false);
                buttonControls.SetActive(true);
            }
        }
		
		
		if (persistentData.shadows == true)
		{
			// With shadows on, one Light found in the scene gets soft shadows.
			Light sunLight = FindObjectOfType(typeof(Light)) as Light;
            sunLight.shadows = LightShadows.Soft;
		}
    }
    
    void Update()
    {
        if (sequenceIsPlaying == true)
        {
            // Any touch or a held left mouse button skips the intro.
            if (Input.touchCount > 0 || Input.GetMouseButton(0) == true)
            {
                StartRace();
            }
        }
        
        // Holding Escape pauses the game through RaceManager and shows the pause menu if one is
        // set.
        if (Input.GetKey(KeyCode.Escape))
        {
            raceManager.EnablePauseMode();
            if (pauseMenu != null)
            {
                pauseMenu.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Same format as RaceManager.FormatTime: minutes, seconds and hundredths, each in two digits.
    /// </summary>
    public string FormatTime(float time)
    {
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
    /// Rounds to the given number of decimals. For example, 2.456 at precision 1 gives 2.5.
    /// </summary>
    float RoundTo(float value, int precision)
    {
        int tempPrec = 1;
        for (int i = 1; i <= precision; i++)
        {
            tempPrec *= 10;
        }
        return Mathf.Round(value * tempPrec) / tempPrec;
    }
}
