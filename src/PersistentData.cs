/*
 * Holds player settings, progress and selections in one object that survives scene loads, then
 * starts the game by loading the menu scene. Points and cash use the anti-cheat library's obscured
 * integer type. Other scripts, such as the race audio manager, find this object at run time and
 * read its fields.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PersistentData : MonoBehaviour {
	public string playerName = string.Empty;
	public string trackTime;
	public string trackId;
	public string trackName;
	public bool trackInverseDirection;
	public bool trackFreerideMode;
	public int trackNumberOfLaps;
	public ObscuredInt totalPoints = 0;
	public ObscuredInt trackPoints = 0;
	public ObscuredInt cash = 500;

	public GameObject[] vehiclePrefabs;
	public int[] vehiclesUnlocked = new int[1];
	public int[] tracksUnlocked = new int[1];
	public int selectedVehicle;
	public int selectedTrack;
	public bool transmissionManual;
	public bool shadows;
	public float steerSensivity = 0.5f;
	public float musicVolume;
	public float soundsVolume;
	public float difficulty = 0.5f;
	public bool inGameMusic;
	public int menuLevelIndex;
	public int activeCameraIndex;
	public bool UnitKmh = true;
	public bool leaderboardOnline = true;
	public bool autoSubmitScore = true;
	public bool throttleSlider = true;
	public bool steerTilt = true;
	public bool showLeaderBoardOnLevelLoad;
	public bool inGame;
	public bool shouldPromptLater;

	void Awake() {
		// Awake runs before any Start, so the object is already marked to survive when Start loads
		// the menu level.
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {
		// A cash balance of zero, including one spent down to nothing, is reset to the starting
		// 500.
		if(cash == 0) {
			cash = 500;
		}
		if(playerName == string.Empty) {
			// Random.Range with ints excludes the upper bound, so names run from Drifter_0 to
			// Drifter_9999998.
			playerName = "Drifter_" + Random.Range(0, 9999999);
		}
		Application.LoadLevel(menuLevelIndex);
	}
}
