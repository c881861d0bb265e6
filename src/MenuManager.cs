/*
 * Runs the main menu scene: intro music, the initial menu, car and track selection, the player
 * profile, and a leaderboard that reads and writes scores either to PlayerPrefs or to an online
 * score service. Unity messages (Awake, Start, Update, OnLevelWasLoaded) and UI callbacks drive
 * it, and a shared PersistentData object carries the chosen car, track and mode into the race
 * scene and brings race results back. Selection state is kept in the carSelection, trackSelection
 * and leaderboardSelection flags, which decide what the arrow clicks do. Leaderboard loads and
 * saves set the loading and saving flags, which Update uses to lock the leaderboard checkboxes and
 * show a status label.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour for the menu scene; Awake must find a PersistentData object in the scene, since
/// nearly every method reads or writes it.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public AudioSource menuMusicIntro;
    public AudioSource menuMusicLoop;

    public GameObject introSequence;
    public GameObject InitialMenu;
    public GameObject selectMenu;
    public GameObject leftArrow;
    public GameObject rightArrow;
    public GameObject leftArrowTracks;
    public GameObject rightArrowTracks;

    /// <summary>
    /// Scene index meant for the next level load; OnSelectClick loads tracks[indexT].levelIndex
    /// instead.
    /// </summary>
    public int nextLevelIndex;
    public PersistentData persistentData;

    public UILabel selectionNameLabel;

    /// <summary>
    /// Leaderboard rows made from referenceEntry; each render destroys the old rows before filling
    /// a new array.
    /// </summary>
    public GameObject[] clones = new GameObject[0];
    public UILabel LoadingLabel;
    public UISprite lockerSprite;
    public GameObject BuyPanel;
    public GameObject SubmitScorePanel;
    public GameObject LeaderboardPanel;
    public GameObject leaderboardError;

    public GameObject tracksPanel;

    public GameObject referenceEntry;

    public GameObject exitPanel;

    public UILabel carSpecsValues;
    public GameObject carSpecsButton;

    public UICheckbox leaderboardLocalChk;
    public UICheckbox leaderboardOnlineChk;
    public UICheckbox freerideChk;
    public UICheckbox raceChk;

    public UICheckbox specsChk;
    public UICheckbox tuningChk;

    public UILabel playerName;
    public UILabel welcomePlayerName;
    public UILabel totalPoints;
    public UILabel cash;
    public UILabel carsUnlocked;
    public UILabel tracksUnlocked;

    public GameObject[] vehicles;
    public Track[] tracks;

    /// <summary>
    /// indexC and indexT are the shown car and track, and the previous fields hold the one to hide
    /// on the next change.
    /// </summary>
    public int indexC;
    public int previousIndexC;
    public int indexT;
    public int previousIndexT;
    /// <summary>
    /// Track whose leaderboard is shown; the track arrows keep it between 1 and tracks.Length - 1,
    /// so index 0 is never listed.
    /// </summary>
    public int indexLead;
    OrbitCamera orbitCamera;
    public bool loading;
    public bool saving;
    public bool carSelection;
    public bool trackSelection;
    public bool leaderboardSelection;
    /// <summary>
    /// Set once a race level is being loaded, so Update keeps showing "Loading..." until the scene
    /// changes.
    /// </summary>
    bool nextLevelLoading;
    /// <summary>
    /// Counts up to just over one second after the menu object is created and is never reset, so
    /// the loop music is unmuted only once.
    /// </summary>
    float timer;
    public bool freerideMode;
    public bool raceMode = true;

    bool error;
    bool renderScores = true;
    /// <summary>
    /// Static, so the list outlives a reload of the menu scene; LoadLocalLeaderboard rewrites every
    /// slot from PlayerPrefs, so old contents do no harm.
    /// </summary>
    static List<PlayerLocalScore> playersLocalScore = new List<PlayerLocalScore>(10);

    /// <summary>
    /// One-based rank of the first leaderboard row in the current page of ten.
    /// </summary>
    public int startingPoint = 1;
    /// <summary>
    /// The score service's address; getScores and createScore are appended to it.
    /// </summary>
    public string scoreoidUrl = "https://www.scoreoid.com/api/";
    /// <summary>
    /// A struct, so list items are copies: LoadLocalLeaderboard reads one out, changes it and
    /// writes it back.
    /// </summary>
    struct PlayerLocalScore
    {
        public string playerName;
        public string trackName;
        public string trackTime;
        public int trackPoints;
        public int selectedVehicle;
        public string createTime;
    }

    void Awake()
    {
        // The first PersistentData found in the scene; later code assumes it exists.
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        persistentData.inGame = false;

        menuMusicLoop.volume = persistentData.musicVolume;
        menuMusicIntro.volume = persistentData.musicVolume;
        menuMusicIntro.playOnAwake = false;
        menuMusicLoop.playOnAwake = false;
        // The loop starts muted and is unmuted from Update once the timer passes one second.
        menuMusicLoop.mute = true;
        menuMusicLoop.loop = true;
        Init();
    }

    void Start()
    {
        menuMusicLoop.volume = persistentData.musicVolume;
        menuMusicIntro.volume = persistentData.musicVolume;
        // With ignoreListenerVolume the music keeps its own volume and is not scaled by
        // AudioListener.volume, which the sounds slider sets.
        menuMusicLoop.ignoreListenerVolume = true;
        menuMusicIntro.ignoreListenerVolume = true;
    }

    /// <summary>
    /// Resets the menu to its first screen: UI visibility, camera, music, profile labels, checkbox
    /// handlers and the shown car, using the values saved in PersistentData.
    /// </summary>
    void Init()
    {
        if (persistentData.shouldPromptLater)
        {
            UniRate.Instance.PromptIfNetworkAvailable();
        }
        if (LoadingLabel != null)
            LoadingLabel.gameObject.SetActive(false);

        nextLevelLoading = false;
        error = false;

        Time.timeScale = 1f;
        AudioListener.pause = false;

        // Skipped when music is already playing, as when OnGoBack calls Init again, so the track
        // does not restart.
        if (!menuMusicIntro.isPlaying && !menuMusicLoop.isPlaying)
        {
            menuMusicIntro.Play();
            // The loop is scheduled on the audio clock to begin when the intro clip ends, e.g. an
            // 8 s intro starts the loop at dspTime + 8.
            menuMusicLoop.PlayScheduled(AudioSettings.dspTime + menuMusicIntro.clip.length);
        }

        orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        orbitCamera.x = 140;
        orbitCamera.y = 1.5f;
        orbitCamera.pitch = 0f;
        orbitCamera.maximumDistance = 3.3f;
        orbitCamera.distance = 3.3f;
        // Orbiting stays off until EnableCarSelection turns it on.
        orbitCamera.enabled = false;

        introSequence.SetActive(true);
        InitialMenu.SetActive(true);
        selectMenu.SetActive(false);
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        leftArrowTracks.SetActive(false);
        rightArrowTracks.SetActive(false);
        if (carSpecsValues != null)
            carSpecsValues.transform.parent.gameObject.SetActive(false);

        // Track 0 is never a leaderboard track, so a saved selection of 0 opens the leaderboard at
        // track 1.
        if (persistentData.selectedTrack == 0)
            indexLead = 1;
        else
            indexLead = persistentData.selectedTrack;

        indexC = persistentData.selectedVehicle;
        indexT = persistentData.selectedTrack;

        LoadPlayerProfile();

        BuyPanel.SetActive(false);
        selectionNameLabel.gameObject.SetActive(false);

        if(referenceEntry != null)
            referenceEntry.SetActive(false);

        // Init runs again from OnGoBack, so each handler is taken off before it is added.
        leaderboardOnlineChk.onStateChange -= OnActivateOnline;
        leaderboardLocalChk.onStateChange -= OnActivateLocal;
        freerideChk.onStateChange -= OnActivateFreeride;
        raceChk.onStateChange -= OnActivateRace;
        leaderboardOnlineChk.onStateChange += OnActivateOnline;
        leaderboardLocalChk.onStateChange += OnActivateLocal;
        freerideChk.onStateChange += OnActivateFreeride;
        raceChk.onStateChange += OnActivateRace;

        foreach (GameObject g in vehicles)
        {
            g.SetActive(false);
        }
        // -1 as the previous index tells ChangeVehicle there is nothing to hide.
        if (persistentData != null)
            ChangeVehicle(persistentData.selectedVehicle, -1);
        else
            ChangeVehicle(0, -1);
    }

    /// <summary>
    /// Unity calls this after a scene load; when a race asks for it on return, the score is sent at
    /// once or the submit panel is shown for the player to decide.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {

        if (persistentData.showLeaderBoardOnLevelLoad)
        {
            if (persistentData.autoSubmitScore)
            {
                SubmitScoreAndShowLeaderboard();
            }
            else
            {
                SubmitScorePanel.SetActive(true);
            }
        }
    }

    /// <summary>
    /// renderScores is set so that the save, once done, reloads and draws the table for the current
    /// track.
    /// </summary>
    void SubmitScoreAndShowLeaderboard()
    {
        ShowLeaderboard();
        renderScores = true;
        SaveLeaderboard();
    }

    /// <summary>
    /// Opens the panel and loads the list from the source PersistentData chooses.
    /// </summary>
    void ShowAndRenderLeaderboard()
    {
        ShowLeaderboard();
        renderScores = true;
        LoadLeaderboard();
    }

    /// <summary>
    /// Slider handlers change only the live volumes; OnCancelVolumeChange puts back the values
    /// stored in PersistentData.
    /// </summary>
    void OnSliderMusicVolumeChange(float stepValue)
    {
        menuMusicIntro.volume = stepValue;
        menuMusicLoop.volume = stepValue;
    }

    void OnSliderSoundsVolumeChange(float stepValue)
    {
        AudioListener.volume = stepValue;
    }

    void OnCancelVolumeChange()
    {
        menuMusicIntro.volume = persistentData.musicVolume;
        menuMusicLoop.volume = persistentData.musicVolume;
        AudioListener.volume = persistentData.soundsVolume;
    }

    void DestroyClones()
    {
        for (int i = 0; i < clones.Length; i++)
        {
            Destroy(clones[i]);
        }
    }

    void ExitApplication()
    {
        introSequence.SetActive(false);
        AudioListener.pause = true;
        Application.Quit();
    }

    /// <summary>
    /// Each frame: locks the leaderboard source checkboxes while a load or save runs, opens the
    /// exit panel on Escape, sets the status label and unmutes the loop music after one second.
    /// </summary>
    void Update()
    {
        if (loading || saving)
        {
            leaderboardOnlineChk.enabled = false;
            leaderboardLocalChk.enabled = false;
        }
        else
        {
            leaderboardOnlineChk.enabled = true;
            leaderboardLocalChk.enabled = true;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            exitPanel.SetActive(true);
        }

        if(Debug.isDebugBuild && Input.GetKey(KeyCode.A)) // debug only for submitting high score
        {
            SubmitScoreAndShowLeaderboard();
        }

        // Loading wins over saving, since a local save runs a load inside it.
        if (loading || nextLevelLoading)
        {
            LoadingLabel.text = "Loading...";
            LoadingLabel.gameObject.SetActive(true);
        }
        else if (saving)
        {
            LoadingLabel.text = "Saving...";
            LoadingLabel.gameObject.SetActive(true);
        }
        else
            LoadingLabel.gameObject.SetActive(false);

        if (timer < 1)
        {
            timer += Time.deltaTime;
            if (timer > 1)
            {
                // The loop is rewound to its first sample as it is unmuted.
                menuMusicLoop.timeSamples = 0;
                menuMusicLoop.mute = false;
            }
        }
    }


    /// <summary>
    /// Freeride and race are paired checkboxes; only the one being ticked changes the mode, so
    /// untick events are ignored.
    /// </summary>
    void OnActivateFreeride(bool isActive)
    {
        if (isActive)
        {
            freerideMode = true;
            raceMode = false;
        }
    }

    void OnActivateRace(bool isActive)
    {
        if (isActive)
        {
            freerideMode = false;
            raceMode = true;
        }
    }

    /// <summary>
    /// Any change of source goes back to page one; a load happens only for the box being ticked.
    /// </summary>
    void OnActivateOnline(bool isActive)
    {
        startingPoint = 1;
        if (isActive)
        {
            LoadOnlineLeaderboard();
        }
    }



    void OnActivateLocal(bool isActive)
    {
        startingPoint = 1;
        if (isActive)
        {
            LoadLocalLeaderboard();
        }
    }

    /// <summary>
    /// Clearing renderScores stops a save that finishes after closing from opening and drawing the
    /// table again.
    /// </summary>
    void CloseLeaderboard()
    {
        leaderboardSelection = false;
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        leftArrowTracks.SetActive(false);
        rightArrowTracks.SetActive(false);
        DestroyClones();
        renderScores = false;
        loading = false;
        LeaderboardPanel.SetActive(false);
        selectionNameLabel.gameObject.SetActive(false);
        selectionNameLabel.text = string.Empty;
        indexLead = 1;
        startingPoint = 1;
    }

    /// <summary>
    /// Shows the panel and both arrow pairs; the label names the track at indexLead.
    /// </summary>
    void ShowLeaderboard()
    {
        leaderboardSelection = true;
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        leftArrowTracks.SetActive(true);
        rightArrowTracks.SetActive(true);
        LeaderboardPanel.SetActive(true);
        selectionNameLabel.gameObject.SetActive(true);
        selectionNameLabel.text = tracks[indexLead].trackName;
    }

    /// <summary>
    /// An unticked box is ticked and its state-change handler from Init, OnActivateOnline or
    /// OnActivateLocal, does the load; an already ticked box would raise no change, so the load is
    /// called directly.
    /// </summary>
    void LoadLeaderboard()
    {
        if (persistentData.leaderboardOnline)
        {
            if (!leaderboardOnlineChk.isChecked)
                leaderboardOnlineChk.isChecked = true;
            else
                LoadOnlineLeaderboard();
        }
        else
        {
            if (!leaderboardLocalChk.isChecked)
                leaderboardLocalChk.isChecked = true;
            else
                LoadLocalLeaderboard();
        }
    }

    /// <summary>
    /// The target is chosen by PersistentData.leaderboardOnline, not by the ticked checkbox.
    /// </summary>
    void SaveLeaderboard()
    {
        if (persistentData.leaderboardOnline)
        {
            SaveOnlineLeaderboard();
        }
        else
        {
            SaveLocalLeaderboard();
        }
    }

    /// <summary>
    /// Fills playersLocalScore from PlayerPrefs and draws the rows for the current leaderboard
    /// track; it finishes within the call, so loading is only true during it.
    /// </summary>
    public void LoadLocalLeaderboard()
    {
        loading = true;

        // Every slot saved in PlayerPrefs is read, also those saved before a restart, which the
        // in-memory list does not hold yet. Keys are the field name plus the list position, e.g.
        // "trackPoints3".
        while (PlayerPrefs.HasKey("playerName" + playersLocalScore.Count))
            playersLocalScore.Add(new PlayerLocalScore());
        for (int i = 0; i < playersLocalScore.Count; i++)
        {
            PlayerLocalScore tempPlayerScore = playersLocalScore[i];
            tempPlayerScore.playerName = PlayerPrefs.GetString("playerName" + i);
            tempPlayerScore.trackName = PlayerPrefs.GetString("trackName" + i.ToString());
            tempPlayerScore.trackTime = PlayerPrefs.GetString("trackTime" + i.ToString());
            tempPlayerScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i.ToString());
            tempPlayerScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i.ToString());
            tempPlayerScore.createTime = PlayerPrefs.GetString("createTime" + i.ToString());

            playersLocalScore[i] = tempPlayerScore;
        }

        RenderListLeaderboard(playersLocalScore);
        loading = false;
    }

    /// <summary>
    /// Adds the last race result to the local list, sorts it by points from high to low, writes
    /// every slot back to PlayerPrefs, and redraws when renderScores is set.
    /// </summary>
    public void SaveLocalLeaderboard()
    {
        saving = true;
        // The saved slots are read first, so that a save after a restart adds to them.
        LoadLocalLeaderboard();
        PlayerLocalScore player = new PlayerLocalScore();
        player.playerName = persistentData.playerName;
        player.trackName = persistentData.trackId;
        player.trackTime = persistentData.trackTime;
        // trackPoints is cast to int as PlayerPrefs stores it with SetInt.
        player.trackPoints = (int)persistentData.trackPoints;
        player.selectedVehicle = persistentData.selectedVehicle;
        player.createTime = DateTime.Now.ToString("MM-dd-yyyy");
        playersLocalScore.Add(player);

        // Highest points first, e.g. saved 500 and 300 plus a new 400 gives slots 0, 1, 2 holding
        // 500, 400, 300; List.Sort gives tied scores no fixed order.
        playersLocalScore.Sort(delegate (PlayerLocalScore x, PlayerLocalScore y)
        {
            return y.trackPoints.CompareTo(x.trackPoints);
        });

        // All slots are rewritten, as sorting can move any entry to another position.
        for (int i = 0; i < playersLocalScore.Count; i++)
        {
            PlayerPrefs.SetString("playerName" + i, playersLocalScore[i].playerName);
            PlayerPrefs.SetString("trackName" + i.ToString(), playersLocalScore[i].trackName);
            PlayerPrefs.SetString("trackTime" + i.ToString(), playersLocalScore[i].trackTime);
            PlayerPrefs.SetInt("trackPoints" + i.ToString(), playersLocalScore[i].trackPoints);
            PlayerPrefs.SetInt("selectedVehicle" + i.ToString(), playersLocalScore[i].selectedVehicle);
            PlayerPrefs.SetString("createTime" + i.ToString(), playersLocalScore[i].createTime);
        }

        PlayerPrefs.Save();

        // This reloads from PlayerPrefs and redraws, so the new entry appears in its sorted place.
        if (renderScores)
        {
            ShowAndRenderLeaderboard();
        }
        saving = false;
    }

    /// <summary>
    /// Asks the score service for ten scores of the current leaderboard track, ordered by score
    /// from high to low, beginning at rank startingPoint; the reply is handled in
    /// WaitForRequestLoad.
    /// </summary>
    public void LoadOnlineLeaderboard()
    {
        loading = true;
        string url = scoreoidUrl + "getScores";
        WWWForm form = new WWWForm();
        form.AddField("game_id", "YOUR_SCOREOID_GAME_ID");
        // The track id is sent as platform and limit is "start,count", e.g. startingPoint 11 asks
        // for ranks 11 to 20.
        string secret_string = string.Format("api_key={0}&response=json&platform={1}&order_by=score&order=desc&limit={2},10", "YOUR_SCOREOID_API_KEY", tracks[indexLead].trackId, startingPoint);
        // Only game_id goes in the clear; every other parameter travels in field "s" after
        // Crypto.Encrypt.
        secret_string = Crypto.Encrypt(secret_string);
        form.AddField("s", secret_string);
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequestLoad(www));
    }

    IEnumerator WaitForRequestLoad(WWW www)
    {
        yield return www;
        if (www.error == null)
        {
            error = false;
            Debug.Log("WWW LOAD Ok!: " + Crypto.Decrypt(www.text));
            RenderJSONLeaderboard(Crypto.Decrypt(www.text));
        }
        else
        {
            error = true;
            Debug.Log("WWW LOAD Error: " + www.error);
            leaderboardError.SetActive(true);
        }
        // Cleared on both paths so the checkboxes and arrows unlock again.
        loading = false;
    }

    

    /// <summary>
    /// Sends the last race result to the score service; RenderJSONLeaderboard reads these fields
    /// back: data as the lap time and difficulty as the vehicle index.
    /// </summary>
    public void SaveOnlineLeaderboard()
    {
        saving = true;
        string url = scoreoidUrl + "createScore";
        WWWForm form = new WWWForm();
        form.AddField("game_id", "YOUR_SCOREOID_GAME_ID");
        // The player name is URL-escaped because it goes into a query-style string.
        string secret_string = string.Format("api_key={0}&response=json&username={1}&platform={2}&data={3}&score={4}&difficulty={5}", "YOUR_SCOREOID_API_KEY", WWW.EscapeURL(persistentData.playerName), persistentData.trackId, persistentData.trackTime, persistentData.trackPoints, persistentData.selectedVehicle);
        secret_string = Crypto.Encrypt(secret_string);
        form.AddField("s", secret_string);

        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequestSave(www));
    }

    /// <summary>
    /// On success the table is redrawn only while renderScores is set; saving is cleared on both
    /// paths.
    /// </summary>
    IEnumerator WaitForRequestSave(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            error = false;
            Debug.Log("WWW SAVE Ok!: " + Crypto.Decrypt(www.text));
            if (renderScores)
            {
                ShowAndRenderLeaderboard();
            }
        }
        else
        {
            error = true;
            Debug.Log("WWW SAVE Error: " + www.error);
            leaderboardError.SetActive(true);
        }
        saving = false;
    }
    /// <summary>
    /// Draws local entries that match the leaderboard track; the clones array is sized to the whole
    /// list, so slots for other tracks stay empty.
    /// </summary>
    void RenderListLeaderboard(List<PlayerLocalScore> players)
    {
        DestroyClones();
        clones = new GameObject[players.Count];
        for (int i = 0; i < players.Count; i++)
        {
            if (tracks[indexLead].trackId == players[i].trackName)
            {
                clones[i] = Instantiate(referenceEntry, Vector3.zero, Quaternion.identity) as GameObject;
                clones[i].transform.parent = referenceEntry.transform.parent;
                clones[i].transform.localScale = Vector3.one;
                clones[i].SetActive(true);
                // Rank is i + 1, the entry's position in the whole sorted list.
                FindChildByName(clones[i].transform, "labelRank").GetComponent<UILabel>().text = (i + 1) + string.Empty;
                FindChildByName(clones[i].transform, "labelUsername").GetComponent<UILabel>().text = players[i].playerName;
                // selectedVehicle is used as an index into vehicles to show the car's name.
                FindChildByName(clones[i].transform, "labelCar").GetComponent<UILabel>().text = vehicles[players[i].selectedVehicle].name;
                FindChildByName(clones[i].transform, "labelTime").GetComponent<UILabel>().text = players[i].trackTime;
                FindChildByName(clones[i].transform, "labelPoints").GetComponent<UILabel>().text = players[i].trackPoints + string.Empty;
                FindChildByName(clones[i].transform, "labelDate").GetComponent<UILabel>().text = players[i].createTime;
            }
        }
        // Asks the grid, if there is one, to lay out the new rows.
        if(LeaderboardPanel.GetComponentInChildren<UIGrid>() != null)
            LeaderboardPanel.GetComponentInChildren<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Looks only at direct children and returns the first with that exact name, or null when none
    /// matches.
    /// </summary>
    GameObject FindChildByName(Transform parent, string name)
    {
        foreach (Transform t in parent)
        {
            if (t.gameObject.name == name)
            {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Draws one row per element of the decoded JSON array, each an object holding "Player" and
    /// "Score" tables.
    /// </summary>
    void RenderJSONLeaderboard(string JSON)
    {
        DestroyClones();


        ArrayList list = (ArrayList)MiniJSON.jsonDecode(JSON);

        clones = new GameObject[list.Count];

        for (int i = 0; i < list.Count; i++)
        {
            Hashtable player = (Hashtable)((Hashtable)list[i])["Player"];
            Hashtable playerScores = (Hashtable)((Hashtable)list[i])["Score"];


            clones[i] = Instantiate(referenceEntry, Vector3.zero, Quaternion.identity) as GameObject;
            clones[i].transform.parent = referenceEntry.transform.parent;
            clones[i].transform.localScale = Vector3.one;
            clones[i].SetActive(true);
            // Rank counts from the page start, e.g. startingPoint 11 and i 0 shows 11.
            FindChildByName(clones[i].transform, "labelRank").GetComponent<UILabel>().text = (startingPoint + i) + string.Empty;
            FindChildByName(clones[i].transform, "labelUsername").GetComponent<UILabel>().text = player["username"] + string.Empty;
            // The difficulty field holds the vehicle index sent by SaveOnlineLeaderboard.
            FindChildByName(clones[i].transform, "labelCar").GetComponent<UILabel>().text = vehicles[int.Parse(playerScores["difficulty"] + string.Empty)].name;
            FindChildByName(clones[i].transform, "labelTime").GetComponent<UILabel>().text = playerScores["data"] + string.Empty;
            FindChildByName(clones[i].transform, "labelPoints").GetComponent<UILabel>().text = playerScores["score"] + string.Empty;
            // The service's date is read with en-US rules and written as MM-dd-yyyy, the form
            // local entries use.
            DateTime date = DateTime.Parse(playerScores["created"] + string.Empty, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
            FindChildByName(clones[i].transform, "labelDate").GetComponent<UILabel>().text = date.ToString("MM-dd-yyyy");

        }

        if (LeaderboardPanel.GetComponentInChildren<UIGrid>() != null)
            LeaderboardPanel.GetComponentInChildren<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// In leaderboard mode this pages back ten ranks; otherwise it steps to the previous car or
    /// track, wrapping at the start.
    /// </summary>
    void OnLeftClick()
    {
        if (leaderboardSelection && !loading && !saving)
        {
            startingPoint -= 10;
            // Already on the first page, e.g. 1 - 10 = -9, so the value is clamped to 1 and
            // nothing is reloaded.
            if (startingPoint < 1)
            {
                startingPoint = 1;
            }
            else
            {
                if (leaderboardOnlineChk.isChecked)
                    LoadOnlineLeaderboard();
                else
                    LoadLocalLeaderboard();
            }
            return;
        }

        // Wraps to the last car, e.g. with 6 vehicles index 0 becomes 5.
        if (carSelection)
        {
            previousIndexC = indexC;
            indexC--;
            if (indexC < 0)
                indexC = vehicles.Length - 1;

            ChangeVehicle(indexC, previousIndexC);
        }
        else if (trackSelection)
        {
            previousIndexT = indexT;
            indexT--;
            if (indexT < 0)
                indexT = tracks.Length - 1;

            ChangeTrack(indexT, previousIndexT);
        }
    }

    /// <summary>
    /// In leaderboard mode this pages forward ten ranks, with no upper limit; otherwise it steps to
    /// the next car or track, wrapping to 0 after the last.
    /// </summary>
    void OnRightClick()
    {
        if (leaderboardSelection && !loading && !saving)
        {
            startingPoint += 10;
            if (leaderboardOnlineChk.isChecked)
                LoadOnlineLeaderboard();
            else
                LoadLocalLeaderboard();
            return;
        }

        if (carSelection)
        {
            previousIndexC = indexC;
            indexC++;
            if (indexC > vehicles.Length - 1)
                indexC = 0;

            ChangeVehicle(indexC, previousIndexC);
        }
        else if (trackSelection)
        {
            previousIndexT = indexT;
            indexT++;
            if (indexT > tracks.Length - 1)
                indexT = 0;

            ChangeTrack(indexT, previousIndexT);
        }
    }

    /// <summary>
    /// Cycles the leaderboard track downward and reloads from page one; with 5 tracks, going left
    /// from 1 gives 4, as index 0 is skipped.
    /// </summary>
    void OnLeftTrackClick()
    {
        if (loading || saving)
            return;

        indexLead--;
        if (indexLead < 1)
            indexLead = tracks.Length - 1;
        selectionNameLabel.text = tracks[indexLead].trackName;
        startingPoint = 1;

        if (leaderboardOnlineChk.isChecked)
            LoadOnlineLeaderboard();
        else
            LoadLocalLeaderboard();
    }

    /// <summary>
    /// Cycles the leaderboard track upward; with 5 tracks, going right from 4 gives 1.
    /// </summary>
    void OnRightTrackClick()
    {
        if (loading || saving)
            return;

        indexLead++;
        if (indexLead > tracks.Length - 1)
            indexLead = 1;
        selectionNameLabel.text = tracks[indexLead].trackName;
        startingPoint = 1;

        if (leaderboardOnlineChk.isChecked)
            LoadOnlineLeaderboard();
        else
            LoadLocalLeaderboard();
    }

    void LoadVehicleData()
    {
        ChangeVehicle(indexC, previousIndexC);
        if (specsChk != null)
            specsChk.isChecked = true;
    }

    /// <summary>
    /// Hides the previous car, shows the chosen one, sets the lock icon and the specs text, and
    /// stores the choice in PersistentData; a negative index skips that step. The indexC parameter
    /// hides the field of the same name, which is not changed here.
    /// </summary>
    void ChangeVehicle(int indexC, int previousIndex)
    {
        if (previousIndex >= 0)
        {
            vehicles[previousIndex].SetActive(false);            
        }
        if (indexC >= 0)
        {
            vehicles[indexC].SetActive(true);
            if (selectionNameLabel != null)
                selectionNameLabel.text = vehicles[indexC].name;

            // The lock icon shows unless the index is in vehiclesUnlocked; OnSelectClick and
            // OnGoBack read its visibility as the lock state.
            if (lockerSprite != null && persistentData != null)
            {
                bool isUnlocked = false;
                for (int i = 0; i < persistentData.vehiclesUnlocked.Length; i++)
                {
                    if (persistentData.vehiclesUnlocked[i] == indexC)
                    {
                        isUnlocked = true;
                    }
                }
                if (isUnlocked)
                    lockerSprite.gameObject.SetActive(false);
                else
                    lockerSprite.gameObject.SetActive(true);
            }

            persistentData.selectedVehicle = indexC;
            if (carSpecsValues != null)
            {
                CarSpecs carSpecs = vehicles[indexC].GetComponent<CarSpecs>();
                if (!carSpecs.undisclosed)
                {

                    carSpecsValues.text = ParseString(carSpecs.layout.ToString()) + "\n";
                    carSpecsValues.text += carSpecs.engine + "\n";
                    carSpecsValues.text += carSpecs.maxPower + " HP at " + carSpecs.maxPowerRPM + " RPM\n";
                    // Torque in Nm, or converted for imperial units, e.g. 300 Nm × 0.73756 =
                    // 221.27, cut to 221 ft lb.
                    if(persistentData.UnitKmh)
                        carSpecsValues.text += carSpecs.maxTorque + " Nm at " + carSpecs.maxTorqueRPM + " RPM\n";
                    else
                        carSpecsValues.text += (int)(carSpecs.maxTorque * 0.73756f) + " ft lb at " + carSpecs.maxTorqueRPM + " RPM\n";
                    carSpecsValues.text += ParseString(carSpecs.transmission.ToString()) + "\n";
                    carSpecsValues.text += ParseString(carSpecs.differential.ToString()) + "\n";
                    // Weight in kg, or pounds, e.g. 1200 × 2.2 = 2640 lbs.
                    if (persistentData.UnitKmh)
                        carSpecsValues.text += carSpecs.weight + " Kg\n";
                    else
                        carSpecsValues.text += (int)(carSpecs.weight * 2.2f) + " lbs\n";
                    carSpecsValues.text += carSpecs.turbocharged ? "Yes" : "No";
                }
                else
                {
                    // Eight dash lines, the same count as the disclosed specs, so the rows keep
                    // their layout.
                    carSpecsValues.text = "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -\n";
                    carSpecsValues.text += "   -";
                }
            }
        }
    }

    /// <summary>
    /// Makes an enum name readable: underscores become spaces and every "dot" becomes ".", e.g.
    /// "2dot0_L" gives "2.0 L".
    /// </summary>
    string ParseString(string myString)
    {
        myString = myString.Replace("_", " ");
        myString = myString.Replace("dot", ".");
        myString = myString.Trim();
        return myString;
    }

    /// <summary>
    /// Shows the chosen track like ChangeVehicle does for cars, sets the freeride option and copies
    /// the track's settings into PersistentData for the race scene.
    /// </summary>
    void ChangeTrack(int indexT, int previousIndex)
    {
        if (previousIndex >= 0)
        {
            tracks[previousIndex].track.SetActive(false);
        }
        if (indexT >= 0)
        {
            tracks[indexT].track.SetActive(true);
            if (selectionNameLabel != null)
                selectionNameLabel.text = tracks[indexT].trackName;

            if (lockerSprite != null && persistentData != null)
            {
                bool isUnlocked = false;
                for (int i = 0; i < persistentData.tracksUnlocked.Length; i++)
                {
                    if (persistentData.tracksUnlocked[i] == indexT)
                    {
                        isUnlocked = true;
                    }
                }
                if (isUnlocked)
                    lockerSprite.gameObject.SetActive(false);
                else
                    lockerSprite.gameObject.SetActive(true);
            }

            // A training track forces freeride and hides its checkbox; other tracks take the mode
            // from the checkbox.
            if (tracks[indexT].trainingTrack)
            {
                persistentData.trackFreerideMode = freerideMode = true;
                freerideChk.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                freerideChk.transform.parent.gameObject.SetActive(true);
                persistentData.trackFreerideMode = freerideMode = freerideChk.isChecked;
            }
            persistentData.selectedTrack = indexT;
            persistentData.trackName = tracks[indexT].trackName;
            persistentData.trackId = tracks[indexT].trackId;
            persistentData.trackInverseDirection = tracks[indexT].inverseDirection;
            persistentData.trackNumberOfLaps = tracks[indexT].numberOfLaps;
        }
    }

    /// <summary>
    /// A visible lock icon opens the buy panel; otherwise track selection loads the race level and
    /// car selection moves on to choosing a track.
    /// </summary>
    void OnSelectClick()
    {
        if (lockerSprite != null)
        {
            if (lockerSprite.gameObject.activeSelf)
            {
                BuyPanel.SetActive(true);
                return;
            }
            else
            {
                // Track selection is checked first, as both flags decide what this click means.
                if (trackSelection)
                {
                    nextLevelLoading = true;
                    persistentData.trackFreerideMode = freerideMode;
                    persistentData.inGame = true;
                    LoadingLabel.gameObject.SetActive(true);
                    menuMusicLoop.Stop();
                    // The scene is chosen by the track's levelIndex.
                    Application.LoadLevel(tracks[indexT].levelIndex);
                    return;
                }

                if (carSelection)
                {
                    EnableTrackSelection();
                }
            }
        }
    }

    void OnRaceClick()
    {
        introSequence.SetActive(false);
        InitialMenu.SetActive(false);
        selectMenu.SetActive(true);
        leftArrow.SetActive(true);
        rightArrow.SetActive(true);
        selectionNameLabel.gameObject.SetActive(true);
        EnableCarSelection();
    }

    /// <summary>
    /// Switches to car selection: hides the tracks panel, shows only the saved car and turns
    /// orbiting on.
    /// </summary>
    void EnableCarSelection()
    {
        tracksPanel.SetActive(false);
        foreach (GameObject g in vehicles)
        {
            g.SetActive(false);
        }
        if (persistentData != null)
            ChangeVehicle(persistentData.selectedVehicle, -1);
        else
            ChangeVehicle(0, -1);

        if (carSpecsButton != null)
            carSpecsButton.SetActive(true);

        carSelection = true;
        trackSelection = false;
        orbitCamera.enabled = true;
    }

    /// <summary>
    /// Switches to track selection: shows only the saved track, hides car specs and its button, and
    /// stops orbiting.
    /// </summary>
    void EnableTrackSelection()
    {
        tracksPanel.SetActive(true);

        foreach (Track t in tracks)
        {
            t.track.SetActive(false);
        }

        if (persistentData != null)
            ChangeTrack(persistentData.selectedTrack, -1);
        else
            ChangeTrack(0, -1);

        if (carSpecsValues != null)
            carSpecsValues.transform.parent.parent.gameObject.SetActive(false);

        if (carSpecsButton != null)
            carSpecsButton.SetActive(false);

        carSelection = false;
        trackSelection = true;
        orbitCamera.enabled = false;
    }

    /// <summary>
    /// Name and cash come from PersistentData unless PlayerPrefs has a non-empty name or non-zero
    /// cash; total points always come from PlayerPrefs, 0 when the key is missing.
    /// </summary>
    void LoadPlayerProfile()
    {
        playerName.text = welcomePlayerName.text = persistentData.playerName;

        // The key "playerName" has no index, so it is apart from the leaderboard slots
        // "playerName0", "playerName1" and so on.
        if (PlayerPrefs.GetString("playerName") != string.Empty)
            playerName.text = welcomePlayerName.text = persistentData.playerName = PlayerPrefs.GetString("playerName");

        totalPoints.text = string.Empty + (persistentData.totalPoints = PlayerPrefs.GetInt("totalPoints"));
        cash.text = persistentData.cash + string.Empty;

        // Only cash read from PlayerPrefs gets the "$" sign.
        if (PlayerPrefs.GetInt("cash") != 0)
            cash.text = string.Empty + (persistentData.cash = PlayerPrefs.GetInt("cash")) + "$";

        // Counts shown as unlocked/total, e.g. "2/6".
        carsUnlocked.text = persistentData.vehiclesUnlocked.Length + "/" + vehicles.Length;
        tracksUnlocked.text = persistentData.tracksUnlocked.Length + "/" + tracks.Length;
    }

    /// <summary>
    /// Both name labels are kept equal; an empty label keeps the old name.
    /// </summary>
    void SavePlayerProfile()
    {
        if (playerName.text != string.Empty)
        {
            persistentData.playerName = welcomePlayerName.text= playerName.text;
            PlayerPrefs.SetString("playerName", persistentData.playerName + string.Empty);
            PlayerPrefs.Save();
        }
    }

    void SaveWelcomeName()
    {
        if (welcomePlayerName.text != string.Empty)
        {
            persistentData.playerName = playerName.text = welcomePlayerName.text;
            PlayerPrefs.SetString("playerName", persistentData.playerName + string.Empty);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// From track selection it goes back to car selection, falling back to track 0 if the shown
    /// track is locked; from car selection it resets track and, if locked, car to 0 and rebuilds
    /// the first screen with Init.
    /// </summary>
    void OnGoBack()
    {
        if (trackSelection)
        {
            if (lockerSprite.gameObject.activeSelf)
            {
                indexT = previousIndexT = 0;
                persistentData.selectedTrack = indexT;
                persistentData.trackName = tracks[indexT].trackName;
                persistentData.trackId = tracks[indexT].trackId;
                persistentData.trackInverseDirection = tracks[indexT].inverseDirection;
                persistentData.trackNumberOfLaps = tracks[indexT].numberOfLaps;
            }
            // Race mode is restored on both the flag and the paired checkboxes.
            persistentData.trackFreerideMode = freerideMode = false;
            freerideChk.isChecked = false;
            raceChk.isChecked = true;
            EnableCarSelection();
            orbitCamera.cameraOnPosition = true;
        }
        else
        {
            if (lockerSprite.gameObject.activeSelf)
            {
                persistentData.selectedVehicle = 0;
                indexC = previousIndexC = 0;
            }
            carSelection = false;
            indexT = previousIndexT = 0;
            persistentData.selectedTrack = indexT;
            persistentData.trackName = tracks[indexT].trackName;
            persistentData.trackId = tracks[indexT].trackId;
            persistentData.trackInverseDirection = tracks[indexT].inverseDirection;
            persistentData.trackNumberOfLaps = tracks[indexT].numberOfLaps;
            Init();
        }
    }

    void FacebookClick()
    {
        Application.OpenURL("https://www.facebook.com/pages/Example-Page/000000000000000");
    }

    /// <summary>
    /// Calls the rating component's method by name through SendMessage.
    /// </summary>
    void RateClick()
    {
        UniRate.Instance.SendMessage("UniRateUserWantToRate");
    }
}
