// The host's part: the three levels as the engine's editor would hold them, built in code, with
// every public field that a script reads set as the inspector would set it.
using UnityEngine;

public static class Levels
{
    public const int Boot = 0, Menu = 1, Race = 2;
    /// <summary>Where the menu's score service URL points ("…/api/").</summary>
    public static string ScoreoidUrl = "https://www.scoreoid.com/api/";
    const int CarLayer = 8, IgnoreRaycast = 2;
    /// <summary>The walls' material, the asset that the car's sparks look for.</summary>
    static readonly PhysicMaterial WallMaterial = new PhysicMaterial("Wall");

    /// <summary>
    /// Must run before Engine.LoadLevel, as Program does. Each call ties one level index to the
    /// builder the engine runs when that level loads.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterLevel(Boot, BuildBoot);
        Engine.RegisterLevel(Menu, BuildMenu);
        Engine.RegisterLevel(Race, BuildRace);
    }

    /// <summary>
    /// Every other helper builds on this one. The parent is attached before the position is set, so
    /// x, y and z act as offsets from the parent; with no parent they are world coordinates.
    /// </summary>
    static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// The text defaults to empty for labels that scripts fill in at run time. The label sits at
    /// its parent's origin.
    /// </summary>
    static UILabel Label(string name, Transform parent, string text = "")
    {
        UILabel label = Node(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Can be called more than once on one object, and each call adds its own component. The
    /// options Cancel button uses this to send two messages to two different targets from one
    /// click.
    /// </summary>
    static UIButtonMessage Message(GameObject button, GameObject target, string function, UIButtonMessage.Trigger trigger = UIButtonMessage.Trigger.OnClick)
    {
        UIButtonMessage m = button.AddComponent<UIButtonMessage>();
        m.target = target;
        m.functionName = function;
        m.trigger = trigger;
        return m;
    }

    /// <summary>
    /// With a null function no message component is added. Such buttons do nothing until the caller
    /// adds UIButtonActivate components, as the Buy, Error and Exit OK/No buttons do.
    /// </summary>
    static GameObject Button(string name, Transform parent, GameObject target, string function)
    {
        GameObject button = Node(name, parent);
        if (function != null) Message(button, target, function);
        return button;
    }

    /// <summary>
    /// Several of these can sit on one button, each switching its own target. For example,
    /// CarSpecsButton turns on both the specs area and the specs panel.
    /// </summary>
    static void Activates(GameObject button, GameObject target, bool state)
    {
        UIButtonActivate a = button.AddComponent<UIButtonActivate>();
        a.target = target;
        a.state = state;
    }

    /// <summary>
    /// The checkbox is a child of radioRoot and also uses it as its radio root. So every checkbox
    /// made with the same parent belongs to one group, as in each "…Pair" node.
    /// </summary>
    static UICheckbox Checkbox(string name, Transform radioRoot)
    {
        UICheckbox box = Node(name, radioRoot).AddComponent<UICheckbox>();
        box.radioButtonRoot = radioRoot;
        return box;
    }

    /// <summary>
    /// A null receiver and function leave the slider with no change handler. The steering and
    /// difficulty sliders are built this way.
    /// </summary>
    static UISlider Slider(string name, Transform parent, GameObject receiver, string function)
    {
        UISlider slider = Node(name, parent).AddComponent<UISlider>();
        slider.eventReceiver = receiver;
        slider.functionName = function;
        return slider;
    }

    /// <summary>
    /// playOnAwake is off, so the clip sounds only when a script starts it.
    /// </summary>
    static AudioSource Source(string name, Transform parent, AudioClip clip)
    {
        AudioSource source = Node(name, parent).AddComponent<AudioSource>();
        source.clip = clip;
        source.playOnAwake = false;
        return source;
    }

    /// <summary>
    /// The node is placed at the center and the collider is centered on it, so size is the full
    /// extent. For example, a center of (0, 1, 40.5) with size (122, 2, 1) spans x from -61 to 61
    /// and z from 40 to 41.
    /// </summary>
    static BoxCollider Box(string name, Transform parent, Vector3 center, Vector3 size, bool trigger)
    {
        GameObject go = Node(name, parent, center.x, center.y, center.z);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        // Trigger boxes are put on layer 2, Unity's built-in Ignore Raycast layer, so raycasts
        // pass through the checkpoint triggers.
        if (trigger) go.layer = IgnoreRaycast;
        return box;
    }

    // Level 0: the data that lives through every level, and the car prefabs.
    static void BuildBoot()
    {
        GameObject go = Node("PersistentData");
        PersistentData data = go.AddComponent<PersistentData>();
        go.AddComponent<MyUniRateEventHandler>();
        // When a race ends, the race level returns to this index.
        data.menuLevelIndex = Menu;
        // Each prefab is built once here and kept alive across level loads by DontDestroyOnLoad
        // inside Car.
        data.vehiclePrefabs = new[] { Car("Car0"), Car("Car1"), Car("Car2") };
        // Three cars are built but only ids 0 and 1 are listed here. BuildMenu makes four tracks
        // while ids 0 to 2 are listed.
        data.vehiclesUnlocked = new[] { 0, 1 };
        data.tracksUnlocked = new[] { 0, 1, 2 };
    }

    static GameObject Car(string name)
    {
        GameObject car = Node(name);
        car.layer = CarLayer;
        // The car is deactivated before its components are added, so none of its scripts run on
        // the boot level; it stays a template.
        car.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(car);
        car.AddComponent<Rigidbody>();
        // The box is 1.8 m wide and 1.2 m tall. The spark emitters at x ±0.9 sit on its side
        // faces, and the race spawn height of 0.6 is half its height.
        car.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.2f, 4.2f);
        car.AddComponent<Drivetrain>();
        car.AddComponent<MobileCarController>();
        car.AddComponent<CarDynamics>();
        car.AddComponent<Arcader>();
        car.AddComponent<WrongDirectionChecker>();
        car.AddComponent<PointsManager>();
        car.AddComponent<NGUIDashBoard>();
        car.AddComponent<CarCameras>();
        SparkManager sparks = car.AddComponent<SparkManager>();
        sparks.leftSparkles = Node("LeftSparkles", car.transform, -0.9f, 0, 0).AddComponent<ParticleSystem>();
        sparks.rightSparkles = Node("RightSparkles", car.transform, 0.9f, 0, 0).AddComponent<ParticleSystem>();
        // This is the same static instance that BuildRace assigns to every wall's sharedMaterial,
        // so the car and the walls refer to one object.
        sparks.wallMaterial = WallMaterial;
        GameObject map = Node("MapCamera", car.transform, 0, 80, 0);
        // A 90° pitch turns the camera straight down from 80 m above the car.
        map.transform.localEulerAngles = new Vector3(90, 0, 0);
        map.AddComponent<Camera>();
        map.AddComponent<MapCamera>().target = car.transform;
        return car;
    }

    // Level 1: the menu.
    static void BuildMenu()
    {
        // The MainCamera tag lets Camera.main find this camera. Its starting distance from the
        // origin is √(1.5² + 3.3²) ≈ 3.6, inside the orbit's 2 to 10 range.
        GameObject cameraObject = Node("Main Camera", null, 0, 1.5f, -3.3f);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        OrbitCamera orbit = cameraObject.AddComponent<OrbitCamera>();
        orbit.minimumDistance = 2f;
        orbit.maximumDistance = 10f;

        GameObject menuObject = Node("MenuManager");
        MenuManager menu = menuObject.AddComponent<MenuManager>();
        // Here the menu object owns the volume handlers. The panel is not closable, so OK and
        // Cancel do not hide it; it is built at the root, outside UI Root.
        BuildOptions(Node("OptionsPanel"), menuObject, false);
        GameObject ui = Node("UI Root");
        // This copies the static field when the menu level is built, so Program must set
        // ScoreoidUrl before the level loads.
        menu.scoreoidUrl = ScoreoidUrl;
        menu.nextLevelIndex = Race;
        menu.menuMusicIntro = Source("MenuMusicIntro", menuObject.transform, new AudioClip("Menu Intro", 8f));
        menu.menuMusicLoop = Source("MenuMusicLoop", menuObject.transform, new AudioClip("Menu Loop", 32f));
        menu.introSequence = Node("IntroSequence", ui.transform);
        Label("IntroTitle", menu.introSequence.transform, "DRIFT");

        // The chained assignment stores the node in the manager and keeps it as a local for the
        // children below.
        GameObject initial = menu.InitialMenu = Node("InitialMenu", ui.transform);
        Button("RaceButton", initial.transform, menuObject, "OnRaceClick");
        Button("LeaderboardButton", initial.transform, menuObject, "ShowAndRenderLeaderboard");
        Button("RateButton", initial.transform, menuObject, "RateClick");
        Button("FacebookButton", initial.transform, menuObject, "FacebookClick");
        menu.playerName = Label("PlayerName", initial.transform);
        Button("SaveNameButton", initial.transform, menuObject, "SavePlayerProfile");
        menu.welcomePlayerName = Label("WelcomePlayerName", initial.transform);
        Button("SaveWelcomeNameButton", initial.transform, menuObject, "SaveWelcomeName");
        menu.totalPoints = Label("TotalPoints", initial.transform);
        menu.cash = Label("Cash", initial.transform);
        menu.carsUnlocked = Label("CarsUnlocked", initial.transform);
        menu.tracksUnlocked = Label("TracksUnlocked", initial.transform);

        GameObject select = menu.selectMenu = Node("SelectMenu", ui.transform);
        Button("SelectButton", select.transform, menuObject, "OnSelectClick");
        Button("BackButton", select.transform, menuObject, "OnGoBack");
        GameObject specsArea = Node("CarSpecsArea", select.transform);
        GameObject specsPanel = Node("CarSpecsPanel", specsArea.transform);
        menu.carSpecsValues = Label("CarSpecsValues", specsPanel.transform);
        GameObject tabs = Node("SpecsTabs", specsArea.transform);
        menu.specsChk = Checkbox("SpecsTab", tabs.transform);
        menu.tuningChk = Checkbox("TuningTab", tabs.transform);
        // The specs and tuning tabs share one radio root, and the tuning tab starts checked.
        menu.tuningChk.isChecked = true;
        // This one button both sends LoadVehicleData to the menu and, through the two Activates
        // calls, shows the specs area and panel.
        menu.carSpecsButton = Button("CarSpecsButton", select.transform, menuObject, "LoadVehicleData");
        Activates(menu.carSpecsButton, specsArea, true);
        Activates(menu.carSpecsButton, specsPanel, true);
        menu.tracksPanel = Node("TracksPanel", select.transform);
        GameObject modes = Node("ModePair", menu.tracksPanel.transform);
        menu.freerideChk = Checkbox("FreerideCheckbox", modes.transform);
        menu.raceChk = Checkbox("RaceCheckbox", modes.transform);
        // Freeride and Race share the ModePair root; Race starts checked.
        menu.raceChk.isChecked = true;
        menu.BuyPanel = Node("BuyPanel", ui.transform);
        Label("BuyText", menu.BuyPanel.transform, "Locked: unlock it in the shop.");
        // The OK button carries no message and only hides BuyPanel.
        Activates(Button("BuyOkButton", menu.BuyPanel.transform, null, null), menu.BuyPanel, false);

        menu.leftArrow = Button("LeftArrow", ui.transform, menuObject, "OnLeftClick");
        menu.rightArrow = Button("RightArrow", ui.transform, menuObject, "OnRightClick");
        menu.leftArrowTracks = Button("LeftArrowTracks", ui.transform, menuObject, "OnLeftTrackClick");
        menu.rightArrowTracks = Button("RightArrowTracks", ui.transform, menuObject, "OnRightTrackClick");
        menu.selectionNameLabel = Label("SelectionName", ui.transform);
        menu.lockerSprite = Node("Locker", ui.transform).AddComponent<UISprite>();
        menu.LoadingLabel = Label("LoadingLabel", ui.transform);

        GameObject board = menu.LeaderboardPanel = Node("LeaderboardPanel", ui.transform);
        // The leaderboard starts hidden, and its error box below is hidden as well.
        board.SetActive(false);
        GameObject source = Node("LeaderboardPair", board.transform);
        menu.leaderboardLocalChk = Checkbox("LocalCheckbox", source.transform);
        menu.leaderboardOnlineChk = Checkbox("OnlineCheckbox", source.transform);
        GameObject grid = Node("Grid", board.transform);
        grid.AddComponent<UIGrid>();
        menu.referenceEntry = Node("ReferenceEntry", grid.transform);
        // The six labels take these column names as object names, so any code that looks them up
        // by name must match these strings.
        foreach (string column in new[] { "labelRank", "labelUsername", "labelCar", "labelTime", "labelPoints", "labelDate" })
            Label(column, menu.referenceEntry.transform);
        Button("CloseLeaderboardButton", board.transform, menuObject, "CloseLeaderboard");
        menu.leaderboardError = Node("LeaderboardError", board.transform);
        menu.leaderboardError.SetActive(false);
        Label("LeaderboardErrorText", menu.leaderboardError.transform, "Could not reach the leaderboard.");
        Activates(Button("ErrorOkButton", menu.leaderboardError.transform, null, null), menu.leaderboardError, false);

        menu.SubmitScorePanel = Node("SubmitScorePanel", ui.transform);
        menu.SubmitScorePanel.SetActive(false);
        Label("SubmitScoreText", menu.SubmitScorePanel.transform, "Submit your score?");
        // Yes sends SubmitScoreAndShowLeaderboard and hides the panel on the same click; No only
        // hides it.
        Activates(Button("SubmitYesButton", menu.SubmitScorePanel.transform, menuObject, "SubmitScoreAndShowLeaderboard"), menu.SubmitScorePanel, false);
        Activates(Button("SubmitNoButton", menu.SubmitScorePanel.transform, null, null), menu.SubmitScorePanel, false);
        menu.exitPanel = Node("ExitPanel", ui.transform);
        menu.exitPanel.SetActive(false);
        Label("ExitText", menu.exitPanel.transform, "Quit the game?");
        // Yes has no Activates, so the exit panel stays visible while ExitApplication runs.
        Button("ExitYesButton", menu.exitPanel.transform, menuObject, "ExitApplication");
        Activates(Button("ExitNoButton", menu.exitPanel.transform, null, null), menu.exitPanel, false);

        GameObject showroom = Node("Showroom");
        // The third car is marked undisclosed, with an empty engine and zero power, torque and
        // weight.
        menu.vehicles = new[]
        {
            Vehicle("Kaze GT", showroom, false, CarSpecs.Layout.Front_Engine_Rear_Wheel_Drive, "2.0L Inline-4", 220, 7200, 210, 5600, CarSpecs.Transmission._6_Speed_Manual, CarSpecs.Differential.Limited_Slip, 1240, true),
            Vehicle("Ronin RS", showroom, false, CarSpecs.Layout.Front_Engine_Rear_Wheel_Drive, "3.0L Inline-6", 320, 6800, 420, 4800, CarSpecs.Transmission._6_Speed_Sequential, CarSpecs.Differential._1dot5_Way_LSD, 1380, true),
            Vehicle("Shogun X", showroom, true, CarSpecs.Layout.Mid_Engine_Rear_Wheel_Drive, "", 0, 0, 0, 0, CarSpecs.Transmission._6_Speed_Sequential, CarSpecs.Differential._2_Way_LSD, 0, false)
        };
        // All four tracks load the Race level. Harbour Loop Reverse differs from Harbour Loop only
        // in its id and the inverse flag.
        menu.tracks = new[]
        {
            Track("Training Ground", "training", showroom, true, false, 1),
            Track("Harbour Loop", "harbour", showroom, false, false, 2),
            Track("Harbour Loop Reverse", "harbour_reverse", showroom, false, true, 2),
            Track("Mountain Pass", "mountain", showroom, false, false, 3)
        };
    }

    /// <summary>
    /// This copies each argument unchanged into a new CarSpecs under the showroom, one node per
    /// car, named after the car.
    /// </summary>
    static GameObject Vehicle(string name, GameObject parent, bool undisclosed, CarSpecs.Layout layout, string engine, int power, int powerRpm, int torque, int torqueRpm, CarSpecs.Transmission transmission, CarSpecs.Differential differential, int weight, bool turbo)
    {
        GameObject go = Node(name, parent.transform);
        CarSpecs specs = go.AddComponent<CarSpecs>();
        specs.undisclosed = undisclosed;
        specs.layout = layout;
        specs.engine = engine;
        specs.maxPower = power;
        specs.maxPowerRPM = powerRpm;
        specs.maxTorque = torque;
        specs.maxTorqueRPM = torqueRpm;
        specs.transmission = transmission;
        specs.differential = differential;
        specs.weight = weight;
        specs.turbocharged = turbo;
        return go;
    }

    /// <summary>
    /// Every track gets levelIndex Race and a node named "Track " plus its id. For example, id
    /// "harbour" gives a node named "Track harbour" under the showroom.
    /// </summary>
    static Track Track(string name, string id, GameObject parent, bool training, bool inverse, int laps)
    {
        return new Track { track = Node("Track " + id, parent.transform), trackName = name, trackId = id, trainingTrack = training, inverseDirection = inverse, levelIndex = Race, numberOfLaps = laps };
    }

    /// <summary>The options panel of both levels: the volume sliders and Cancel speak to the level's audio owner; OK and Cancel close a closable panel.</summary>
    static void BuildOptions(GameObject panel, GameObject audioOwner, bool closable)
    {
        OptionsManager o = panel.AddComponent<OptionsManager>();
        // These two sliders have no receiver. Only the music and sound sliders notify the audio
        // owner.
        o.steerSensivitySld = Slider("SteerSensitivitySlider", panel.transform, null, null);
        o.difficultySld = Slider("DifficultySlider", panel.transform, null, null);
        o.musicVolumeSld = Slider("MusicVolumeSlider", panel.transform, audioOwner, "OnSliderMusicVolumeChange");
        o.soundsVolumeSld = Slider("SoundsVolumeSlider", panel.transform, audioOwner, "OnSliderSoundsVolumeChange");
        // Each pair node is the radio root of the two checkboxes made under it, so each of the
        // seven pairs is its own either-or choice.
        Transform pair = Node("UnitPair", panel.transform).transform;
        o.UnitKmhChk = Checkbox("KmhCheckbox", pair);
        o.UnitMphChk = Checkbox("MphCheckbox", pair);
        pair = Node("LeaderboardOptionPair", panel.transform).transform;
        o.leaderboardLocalChk = Checkbox("LocalOptionCheckbox", pair);
        o.leaderboardOnlineChk = Checkbox("OnlineOptionCheckbox", pair);
        pair = Node("AutoSubmitPair", panel.transform).transform;
        o.autoSubmitScoreOnChk = Checkbox("AutoSubmitOnCheckbox", pair);
        o.autoSubmitScoreOffChk = Checkbox("AutoSubmitOffCheckbox", pair);
        pair = Node("TransmissionPair", panel.transform).transform;
        o.transmissionAutomaticChk = Checkbox("AutomaticCheckbox", pair);
        o.transmissionManualChk = Checkbox("ManualCheckbox", pair);
        pair = Node("ThrottlePair", panel.transform).transform;
        o.throttleButtonChk = Checkbox("ThrottleButtonsCheckbox", pair);
        o.throttleSliderChk = Checkbox("ThrottleSliderCheckbox", pair);
        pair = Node("SteerPair", panel.transform).transform;
        o.steerButtonsChk = Checkbox("SteerButtonsCheckbox", pair);
        o.steerTiltChk = Checkbox("SteerTiltCheckbox", pair);
        pair = Node("MusicPair", panel.transform).transform;
        o.musicOnChk = Checkbox("MusicOnCheckbox", pair);
        o.musicOffChk = Checkbox("MusicOffCheckbox", pair);
        pair = Node("ShadowsPair", panel.transform).transform;
        o.shadowsOnChk = Checkbox("ShadowsOnCheckbox", pair);
        o.shadowsOffChk = Checkbox("ShadowsOffCheckbox", pair);
        // The OK message is given a null target. SetOkButtonOptionsMenu is added to the same
        // button.
        GameObject ok = Button("OptionsOkButton", panel.transform, null, "SaveOptions");
        ok.AddComponent<SetOkButtonOptionsMenu>();
        // Cancel sends LoadOptions to the panel's own OptionsManager. The second message tells the
        // audio owner to undo volume changes.
        GameObject cancel = Button("OptionsCancelButton", panel.transform, panel, "LoadOptions");
        Message(cancel, audioOwner, "OnCancelVolumeChange");
        // Only closable panels get the Activates that hide the panel on OK and Cancel. The menu
        // passes false and the race passes true.
        if (!closable) return;
        Activates(ok, panel, false);
        Activates(cancel, panel, false);
    }

    // Level 2: the race track.
    static void BuildRace()
    {
        // This camera is placed 30 m up and 60 m back from the track center.
        GameObject cameraObject = Node("Main Camera", null, 0, 30, -60);
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        Node("Directional Light").AddComponent<Light>();
        Node("Skidmarks").AddComponent<Skidmarks>();

        // A closed route around a block: the road is the 20 m wide ring between the outer walls
        // (x ±60, z ±40) and the inner block (x ±40, z ±20), driven anticlockwise from the south.
        GameObject walls = Node("Walls");
        // The outer walls are 1 m thick and sit half a meter outside ±60 and ±40, so their inner
        // faces lie exactly on the road's edge. They are 122 and 82 long so they overlap at the
        // corners.
        Box("WallNorth", walls.transform, new Vector3(0, 1, 40.5f), new Vector3(122, 2, 1), false).sharedMaterial = WallMaterial;
        Box("WallSouth", walls.transform, new Vector3(0, 1, -40.5f), new Vector3(122, 2, 1), false).sharedMaterial = WallMaterial;
        Box("WallEast", walls.transform, new Vector3(60.5f, 1, 0), new Vector3(1, 2, 82), false).sharedMaterial = WallMaterial;
        Box("WallWest", walls.transform, new Vector3(-60.5f, 1, 0), new Vector3(1, 2, 82), false).sharedMaterial = WallMaterial;
        // An 80 × 40 box centered at the origin covers x ±40 and z ±20, the inside edge of the
        // ring.
        Box("InnerBlock", walls.transform, new Vector3(0, 1, 0), new Vector3(80, 2, 40), false).sharedMaterial = WallMaterial;

        GameObject checkPoints = Node("CheckPoints");
        // Each gate is 20 m across the road and 1 m deep along it. The east gate spans x 40 to 60
        // at z 0; the north gate spans z 20 to 40 at x 0.
        Box("CheckPointEast", checkPoints.transform, new Vector3(50, 1, 0), new Vector3(20, 4, 1), true).gameObject.AddComponent<CheckPoint>();
        Box("CheckPointNorth", checkPoints.transform, new Vector3(0, 1, 30), new Vector3(1, 4, 20), true).gameObject.AddComponent<CheckPoint>();
        Box("CheckPointWest", checkPoints.transform, new Vector3(-50, 1, 0), new Vector3(20, 4, 1), true).gameObject.AddComponent<CheckPoint>();
        // The start gate is built under its own StartFinish node, not under CheckPoints, so it is
        // not one of checkPointsContainer's children.
        CheckPoint start = Box("StartPoint", Node("StartFinish").transform, new Vector3(0, 1, -30), new Vector3(1, 4, 20), true).gameObject.AddComponent<CheckPoint>();

        GameObject waypoints = Node("Waypoints"), reverse = Node("WaypointsReverse");
        // The corners are listed in driving order: south-west, south-east, north-east, north-west.
        Vector3[] corners = { new Vector3(-50, 0, -30), new Vector3(50, 0, -30), new Vector3(50, 0, 30), new Vector3(-50, 0, 30) };
        for (int i = 0; i < 4; i++)
        {
            Node("Waypoint" + i, waypoints.transform, corners[i].x, corners[i].y, corners[i].z);
            // Index (4 − i) % 4 maps 0, 1, 2, 3 to 0, 3, 2, 1, so the reverse route starts at the
            // same south-west corner and runs clockwise.
            Vector3 c = corners[(4 - i) % 4];
            Node("Waypoint" + i, reverse.transform, c.x, c.y, c.z);
        }
        // A yaw of 90 faces +x. The car starts 10 m before the start line at x 0 and drives east;
        // the reverse spawn mirrors this at x 10 facing −x.
        GameObject spawn = Node("SpawnPosition", null, -10, 0.6f, -30);
        spawn.transform.eulerAngles = new Vector3(0, 90, 0);
        GameObject spawnReverse = Node("SpawnPositionReverse", null, 10, 0.6f, -30);
        spawnReverse.transform.eulerAngles = new Vector3(0, 270, 0);
        GameObject placeHolder = Node("CarPlaceHolder");

        GameObject raceObject = Node("RaceManager");
        GameObject hud = Node("HUD");
        RaceManager race = raceObject.AddComponent<RaceManager>();
        RaceAudioManager audio = raceObject.AddComponent<RaceAudioManager>();
        race.carPlaceHolder = placeHolder;
        race.spawnPosition = spawn;
        race.spawnPositionReverse = spawnReverse;
        race.waypointContainer = waypoints;
        race.waypointContainerReverse = reverse;
        race.startPoint = start;
        race.checkPointsContainer = checkPoints;
        // The race level returns to Menu when it ends.
        race.timeLimitPerLap = 60;
        race.previousLevelIndex = Menu;
        race.timer = Label("Timer", hud.transform);
        race.counter = Label("Counter", hud.transform);
        race.lapCounter = Label("LapCounter", hud.transform);
        race.timeLeftTimer = Label("TimeLeft", hud.transform);
        // The time-left label is hidden at start, as is the wrong-way banner once its text is in
        // place.
        race.timeLeftTimer.gameObject.SetActive(false);
        race.wrongDirection = Node("WrongDirection", hud.transform);
        Label("WrongDirectionText", race.wrongDirection.transform, "WRONG WAY!");
        race.wrongDirection.SetActive(false);

        audio.raceCountDown = new AudioClip("CountDown", 0.5f);
        audio.raceCheckPoint = new AudioClip("CheckPoint", 0.5f);
        audio.raceStart = new AudioClip("Start", 1f);
        audio.raceWon = new AudioClip("Won", 3f);
        audio.raceLost = new AudioClip("Lost", 3f);
        audio.pointsEarned = new AudioClip("PointsEarned", 0.05f);
        // Two background tracks are given, and the loop flag is set.
        audio.backgroundMusic = new[] { new AudioClip("Neon Slide", 90f), new AudioClip("Midnight Apex", 100f) };
        audio.loopBackgroundMusic = true;
        audio.backgroundMusicTitle = Node("MusicTitle", hud.transform);
        Label("MusicTitleLabel", audio.backgroundMusicTitle.transform);
        Node("Speaker", audio.backgroundMusicTitle.transform).AddComponent<UISprite>();

        GameObject stats = race.raceStatsPanel = Node("RaceStats", hud.transform);
        RaceStatsManager statsManager = stats.AddComponent<RaceStatsManager>();
        statsManager.trackName = Label("StatsTrackName", stats.transform);
        statsManager.raceTime = Label("StatsRaceTime", stats.transform);
        statsManager.racePoints = Label("StatsRacePoints", stats.transform);
        statsManager.totalPoints = Label("StatsTotalPoints", stats.transform);
        statsManager.cashEarned = Label("StatsCashEarned", stats.transform);
        statsManager.longestDrift = Label("StatsLongestDrift", stats.transform);
        statsManager.topDriftSpeed = Label("StatsTopDriftSpeed", stats.transform);
        statsManager.biggestDriftAngle = Label("StatsBiggestDriftAngle", stats.transform);
        statsManager.closestDriftToWall = Label("StatsClosestDriftToWall", stats.transform);
        // Continue sends QuitRace to the race manager, and the whole stats panel starts hidden.
        Button("ContinueButton", stats.transform, raceObject, "QuitRace");
        stats.SetActive(false);

        GameObject miniMapObject = Node("MiniMap", hud.transform);
        MiniMapManager miniMap = miniMapObject.AddComponent<MiniMapManager>();
        miniMap.miniMap = Node("Map", miniMapObject.transform).transform;
        miniMap.miniMap.localScale = new Vector3(2, 2, 1);
        miniMap.positionMarker = Node("MapMarker", miniMapObject.transform).transform;
        // The two locators sit on the outer walls' inner corners, (−60, 40) and (60, −40), so they
        // bound the drivable area.
        miniMap.trackLocatorTopLeft = Node("TrackTopLeft", null, -60, 0, 40).transform;
        miniMap.trackLocatorBottomRight = Node("TrackBottomRight", null, 60, 0, -40).transform;
        // The minimap follows the car placeholder, not a car object.
        miniMap.carTransform = placeHolder.transform;

        GameObject uiObject = Node("UIManager");
        UIManager ui = uiObject.AddComponent<UIManager>();
        ui.raceManager = race;
        ui.miniMapManager = miniMap;
        ui.NGUICamera = Node("NGUICamera", hud.transform);
        ui.NGUICamera.AddComponent<Camera>();
        ui.raceStatsPanel = stats;
        // The intro node sits at the root, outside the HUD.
        ui.introSequence = Node("IntroSequence");
        Label("IntroText", ui.introSequence.transform, "Click to start");
        ui.speedLabel = Label("Speed", hud.transform);
        ui.RPM_Sprite = Node("RPM", hud.transform).AddComponent<UISprite>();
        ui.gearLabel = Label("Gear", hud.transform);
        ui.totalPointsLabel = Label("TotalPoints", hud.transform);
        ui.partialPointsLabel = Label("PartialPoints", hud.transform);
        ui.driftAngleLabel = Label("DriftAngle", hud.transform);

        GameObject controls = Node("Controls", hud.transform);
        ui.shiftButtons = Node("ShiftButtons", controls.transform);
        Node("ShiftUpButton", ui.shiftButtons.transform);
        Node("ShiftDownButton", ui.shiftButtons.transform);
        ui.leftRightButtons = Node("LeftRightButtons", controls.transform);
        Node("LeftButton", ui.leftRightButtons.transform);
        Node("RightButton", ui.leftRightButtons.transform);
        // The two handbrake buttons are mirrored at x −400 and 400, both at height 60.
        ui.handbrakeButton = Node("HandbrakeButton", controls.transform, -400, 60, 0);
        ui.handbrakeRightButton = Node("HandbrakeRightButton", controls.transform, 400, 60, 0);
        ui.sliderControls = Node("SliderControls", controls.transform);
        GameObject throttle = Node("ThrottleSlider", ui.sliderControls.transform);
        UISlider throttleSlider = throttle.AddComponent<UISlider>();
        throttleSlider.sliderValue = 0f;
        throttle.AddComponent<ThrottleSliderController>();
        // On release, the slider sends SliderRelease to itself, where ThrottleSliderController
        // sits on the same object.
        Message(throttle, throttle, "SliderRelease", UIButtonMessage.Trigger.OnRelease);
        ui.buttonControls = Node("ButtonControls", controls.transform);
        Node("ThrottleButton", ui.buttonControls.transform);
        Node("BrakeButton", ui.buttonControls.transform);

        GameObject pause = ui.pauseMenu = Node("PauseMenu", hud.transform);
        ModalPanelManager modal = pause.AddComponent<ModalPanelManager>();
        // Resume both sends DisablePauseMode to the race manager and hides the pause menu.
        GameObject resume = Button("ResumeButton", pause.transform, raceObject, "DisablePauseMode");
        Activates(resume, pause, false);
        GameObject dialog = Node("Dialog", pause.transform);
        modal.label = Label("DialogLabel", dialog.transform);
        // The dialog's OK sends RestartRace to the race manager; its Cancel only hides the dialog.
        modal.buttonOK = Button("DialogOkButton", dialog.transform, raceObject, "RestartRace");
        Activates(Button("DialogCancelButton", dialog.transform, null, null), dialog, false);
        dialog.SetActive(false);
        // Restart and Quit send their messages to the pause object's ModalPanelManager and show
        // the dialog.
        Activates(Button("RestartButton", pause.transform, pause, "RestartRace"), dialog, true);
        Activates(Button("QuitButton", pause.transform, pause, "QuitRace"), dialog, true);
        GameObject options = Node("OptionsPanel", pause.transform);
        // The race manager owns the volume handlers here. The panel is closable, so its OK and
        // Cancel hide it again.
        BuildOptions(options, raceObject, true);
        options.SetActive(false);
        Activates(Button("OptionsButton", pause.transform, null, null), options, true);
        // The pause menu is hidden last, after all of its children exist.
        pause.SetActive(false);
    }
}
