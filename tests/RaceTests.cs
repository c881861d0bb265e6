/*
 * Runs races on the Race level and checks their logic by placing the car with Drive. It covers the
 * countdown and spawn, laps and free ride, the time limit, drift points with combo, wall and
 * proximity rules, the HUD, results, pause and music. Positions follow Lap's layout of the race
 * track: +x along z -30, +z up x 50, -x along z 30, -z down x -50. The wall used for hits and
 * close passes lies just past x 57.5. Restart inside a test boots the game again on the same prefs
 * file before a second race.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : Play
{
    /// <summary>
    /// Searches every AudioSource under every root object for one currently sounding a clip of that
    /// name.
    /// </summary>
    static bool Sounded(string clip) { return Engine.Roots().SelectMany(r => r.GetComponentsInChildren<AudioSource>()).Any(s => s.Sounding().Any(p => p.Key.name == clip)); }

    [Fact]
    public void StartSpawnsTheCarShowsTheIntroThenCountsDownWithTheClutchHeld()
    {
        // Goes to the race without ToRace's tap, so the intro sequence still shows and RaceManager
        // is not yet active.
        Run("click RaceButton", "click SelectButton", "click RightArrow", "click SelectButton", "wait 2");
        Assert.True(Active("IntroSequence") && !Active("RaceManager"));
        Assert.Same(Object("CarPlaceHolder").transform, Car.transform.parent);
        Assert.Equal(new Vector3(-10, 0.6f, -30), Car.transform.position);
        // A tap skips the intro; the countdown starts at 3 with its sound, and the clutch input is
        // held at 1 until "GO!" sets it to 0.
        Run("mouse 1 1 down", "mouse 1 1 up", "wait 100", "wait 10");
        Assert.False(Active("IntroSequence"));
        Assert.Equal("3", Text("Counter"));
        Assert.True(Sounded("CountDown"));
        Assert.Equal(1f, Car.GetComponent<CarDynamics>().carController.externalClutchInput);
        Run("wait 50");
        Assert.Equal("2", Text("Counter"));
        Run("wait 100");
        Assert.Equal("GO!", Text("Counter"));
        Assert.True(Sounded("Start"));
        Assert.Equal(0f, Car.GetComponent<CarDynamics>().carController.externalClutchInput);

        Restart();
        // The reverse track spawns at x 10 instead of -10 and checks direction against the reverse
        // waypoints.
        ToRace(2);
        Assert.Equal(new Vector3(10, 0.6f, -30), Car.transform.position);
        Assert.Same(Object("WaypointsReverse"), Car.GetComponent<WrongDirectionChecker>().waypointContainer);
    }

    [Fact]
    public void LapsEndTheRaceAndFreeRideNeverEnds()
    {
        ToRace();
        Lap();
        // After one lap the counter reads 2/2, the timer runs, and the start point clone is
        // deactivated.
        Assert.Equal("2/2", Text("LapCounter"));
        Assert.NotEqual("00:00:00", Text("Timer"));
        Assert.False(Active("StartPoint(Clone)"));
        Lap();
        Assert.Equal("RACE  ENDED!", Text("Counter"));
        Assert.True(Race.raceEnded);

        Restart();
        // In free ride laps are not counted: N/A, a zero timer, and no end.
        ToRace(1, true);
        Lap();
        Lap();
        Lap();
        Assert.Equal("N/A", Text("LapCounter"));
        Assert.Equal("00:00:00", Text("Timer"));
        Assert.False(Race.raceEnded);
    }

    [Fact]
    public void TimeLimitCountsDownThenEndsTheRaceWithDashesButNotAfterAFinish()
    {
        ToRace();
        // The time-left warning appears between 5390 and 5410 frames after "GO!" showing 00:11,
        // and 600 frames later time is up.
        Engine.RunFrames(5390);
        Assert.False(Active("TimeLeft"));
        Engine.RunFrames(20);
        Assert.True(Active("TimeLeft"));
        Assert.Equal("00:11:", Text("TimeLeft").Substring(0, 6));
        Engine.RunFrames(600);
        Assert.Equal("TIME  UP!", Text("Counter"));
        Engine.RunFrames(160);
        Assert.True(Active("RaceStats"));
        // A timed-out race has no time and no closest pass and earns nothing, so the total stays
        // at the starting 500.
        Assert.Equal("-", Text("StatsRaceTime"));
        Assert.Equal("-", Text("StatsClosestDriftToWall"));
        Assert.Equal("0$ (Total: 500$)", Text("StatsCashEarned"));

        Restart();
        ToRace();
        Lap();
        // Letting most of the limit pass between laps finishes at about 01:58; once finished, the
        // time-left warning stays hidden, and the slow penalty applies.
        Engine.RunFrames(5550);
        Lap();
        Assert.False(Active("TimeLeft"));
        Engine.RunFrames(100);
        Assert.Equal("01:58", Text("Timer").Substring(0, 5));
        Assert.Equal("RACE  ENDED!", Text("Counter"));
        Engine.RunFrames(60);
        Assert.True(Active("RaceStats"));
        Assert.Contains("(Slow Race Penalty: -", Text("StatsRaceTime"));
        Assert.True(Data.totalPoints > 0);
        // The banked total is saved to prefs as an int.
        Assert.Equal((int)Data.totalPoints, PlayerPrefs.GetInt("totalPoints"));
    }

    [Fact]
    public void WrongWayShowsTheSignAndDropsTheRunningDrift()
    {
        ToRace();
        PointsManager points = Car.GetComponent<PointsManager>();
        // A 30° slide, heading 60 while moving +x, builds running points; heading 240 while moving
        // -x is against the waypoints.
        Drive(-40, -30, 60, 20, 0, 30);
        Assert.True(points.partialPoints > 0);
        Drive(40, -30, 240, -20, 0, 2);
        Assert.True(Active("WrongDirection"));
        Assert.Equal(0, points.partialPoints);
        Assert.Equal("", Text("PartialPoints"));
    }

    [Fact]
    public void DriftPointsGrowTheComboAndAreBankedWithItWhenTheSlideEnds()
    {
        ToRace();
        PointsManager points = Car.GetComponent<PointsManager>();
        // 2° off the motion earns nothing, and neither does a 30° slide at 4 m/s. At 20 m/s the
        // combo rises 2, 3, 4 as the slide goes on, with angle 90 − 60 = 30.
        Drive(-50, -30, 88, 20, 0, 10);
        Assert.Equal(0, points.partialPoints);
        Drive(-50, -30, 60, 4, 0, 10);
        Assert.Equal(0, points.partialPoints);
        Drive(-50, -30, 60, 20, 0, 100);
        Assert.Equal(2, points.driftComboFactor);
        Assert.Equal("drift angle: 30", Text("DriftAngle"));
        Drive(-10, -30, 60, 20, 0, 50);
        Assert.Equal(3, points.driftComboFactor);
        Drive(10, -30, 60, 20, 0, 70);
        Assert.Equal(4, points.driftComboFactor);
        Assert.Contains("Drift Combo x4", Text("PartialPoints"));
        int running = points.partialPoints;
        // Heading 90 along the motion ends the slide and banks running points × combo 4. It also
        // records a best angle of 30 and a best speed of 20 m/s × 3.6 = 72 km/h.
        Drive(0, -30, 90, 20, 0, 1);
        Assert.Equal(running * 4, (int)points.totalPoints);
        Assert.Equal(4, points.bestCombo);
        Assert.Equal(30f, points.bestDriftAngle, 1);
        Assert.Equal(72f, points.bestDriftSpeed, 1);
        Assert.True(points.bestDriftTime > 4f);
    }

    [Fact]
    public void HittingAWallLosesTheRunningPoints()
    {
        ToRace();
        PointsManager points = Car.GetComponent<PointsManager>();
        Drive(40, -30, 60, 20, 0, 20);
        int running = points.partialPoints;
        Assert.True(running > 0);
        // Moving 20 m/s from x 57.5, the car meets the wall within a frame and drops the running
        // points.
        Drive(57.5f, -30, 60, 20, 0, 1);
        Assert.Equal(0, points.partialPoints);
        Drive(57.9f, -30, 60, 0, 0, 1);
        Assert.StartsWith("\nPoints Lost!\n", Text("PartialPoints"));
        // Substring(14) skips "\nPoints Lost!\n" (1 + 12 + 1 characters) to read the amount lost.
        Assert.True(int.Parse(Text("PartialPoints").Substring(14)) > running);
        Assert.Equal(0, (int)points.totalPoints);
    }

    [Fact]
    public void SlidingCloseToAWallMultipliesThePointsUpToFiftyAndSlowsTime()
    {
        ToRace();
        PointsManager points = Car.GetComponent<PointsManager>();
        // One-frame placements at 6 m/s by the wall give close factor 6, slow motion, and a best
        // distance between 0.3 and 0.45.
        for (int i = 0; i < 40; i++) Drive(57.5f, -30, 60, 6, 0, 1);
        Assert.Equal(6, points.proximityFactor);
        Assert.Contains("Close factor x6", Text("PartialPoints"));
        Assert.True(Time.timeScale < 1f);
        Assert.InRange(points.bestProximity, 0.3f, 0.45f);

        // A thin trigger ahead is hit by the ray but does not collide: 3 cm gives 68, capped.
        BoxCollider tape = new GameObject("Tape").AddComponent<BoxCollider>();
        tape.isTrigger = true;
        tape.transform.position = new Vector3(20.086f, 0.6f, -29.758f);
        tape.size = new Vector3(0.01f, 2, 0.1f);
        for (int i = 0; i < 40; i++) Drive(17.9f, -30, 60, 6, 0, 1);
        Assert.Equal(50, points.proximityFactor);

        // Leaving the wall restores a time scale of 1; the last Drive stops the car.
        Drive(0, -30, 90, 20, 0, 30);
        Assert.Equal(1f, Time.timeScale);
        Drive(0, -30, 90, 0, 0, 1);
    }

    [Fact]
    public void HudShowsSpeedRpmGearTheMapAndSparks()
    {
        ToRace();
        Drivetrain drivetrain = Car.GetComponent<Drivetrain>();
        // rpm 3850 fills half the RPM sprite. Gear index 0 shows R, 1 shows N, and 4 shows 3, so
        // forward gears show index − 1. 25 m/s shows 90 km/h.
        drivetrain.rpm = 3850;
        drivetrain.gear = 0;
        Drive(-10, -30, 90, 25, 0, 1);
        Assert.Equal("90\nkm/h", Text("Speed"));
        Assert.Equal(0.5f, Get<UISprite>("RPM").fillAmount, 3);
        Assert.Equal("R", Text("Gear"));
        drivetrain.gear = 1;
        Run("wait 1");
        Assert.Equal("N", Text("Gear"));
        drivetrain.gear = 4;
        Run("wait 1");
        Assert.Equal("3", Text("Gear"));
        Drive(30, -30, 90, 0, 0, 1);
        // At x 30 the map marker sits at local x 0.5, and the map camera follows the car's x and
        // yaw.
        Assert.Equal(0.5f, Object("MapMarker").transform.localPosition.x, 3);
        Transform map = Car.GetComponentInChildren<MapCamera>().transform;
        Assert.Equal(30f, map.position.x, 3);
        Assert.Equal(90f, map.eulerAngles.y, 3);

        SparkManager sparks = Car.GetComponent<SparkManager>();
        // At z -20.5 heading +x, the side at the car's left is close, so only the left sparks
        // play; at z -30 none play.
        Drive(-20, -20.5f, 90, 20, 0, 3);
        Assert.True(sparks.leftSparkles.isPlaying);
        Assert.False(sparks.rightSparkles.isPlaying);
        Drive(-20, -30, 90, 20, 0, 3);
        Assert.False(sparks.leftSparkles.isPlaying);
        GameObject crate = new GameObject("Crate");
        crate.transform.position = new Vector3(-20, 1, -27);
        crate.AddComponent<BoxCollider>().size = new Vector3(10, 2, 4);
        // A crate collider spanning z -29 to -25 beside the car does not start the sparks.
        Drive(-20, -29.5f, 90, 20, 0, 3);
        Assert.False(sparks.leftSparkles.isPlaying);
    }

    [Fact]
    public void ResultsShowTheStatsAndSaveCashAndPointsForTheMenu()
    {
        ToRace();
        Lap();
        Lap();
        Engine.RunFrames(160);
        Assert.True(Active("RaceStats"));
        int total = Data.totalPoints;
        Assert.True(total > 0);
        // Two quick laps earn the fast bonus; the top drift speed is 20 m/s × 3.6 = 72 Kmh.
        Assert.Contains("(Fast Race Bonus: ", Text("StatsRaceTime"));
        Assert.StartsWith(total + " (Best Combo X", Text("StatsRacePoints"));
        Assert.Equal(total.ToString(), Text("StatsTotalPoints"));
        Assert.Equal("Race Statistics for Harbour Loop", Text("StatsTrackName"));
        Assert.Equal("72 Kmh", Text("StatsTopDriftSpeed"));
        Assert.Equal(total, PlayerPrefs.GetInt("totalPoints"));
        // Continue returns to the menu, which shows the saved points and cash.
        Run("click ContinueButton", "wait 1");
        Assert.Equal(total.ToString(), Text("TotalPoints"));
        Assert.Equal(PlayerPrefs.GetInt("cash") + "$", Text("Cash"));
    }

    [Fact]
    public void ASlowRaceIsPenalisedAndTheClosestPassIsInInches()
    {
        // In MPH, 20 m/s is 44.7, which shows as "45 MPH". The close pass is given in inches, and
        // the frames between laps make the race slow.
        Run("click MphCheckbox", "click OptionsOkButton");
        ToRace();
        for (int i = 0; i < 20; i++) Drive(57.5f, -30, 60, 6, 0, 1);
        Lap();
        Engine.RunFrames(3500);
        Lap();
        Engine.RunFrames(160);
        Assert.Contains("(Slow Race Penalty: -", Text("StatsRaceTime"));
        Assert.EndsWith(" inches", Text("StatsClosestDriftToWall"));
        Assert.Equal("45 MPH", Text("StatsTopDriftSpeed"));
    }

    [Fact]
    public void PauseStopsTimeAndSoundAndAsksBeforeRestartOrQuit()
    {
        ToRace();
        Run("key Escape", "unkey Escape");
        Assert.True(Active("PauseMenu"));
        // Pausing zeroes the time scale and pauses audio, so the timer stays frozen.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        string timer = Text("Timer");
        Run("wait 20");
        Assert.Equal(timer, Text("Timer"));
        Run("click ResumeButton", "wait 20");
        Assert.False(Active("PauseMenu"));
        Assert.NotEqual(timer, Text("Timer"));

        Run("key Escape", "unkey Escape", "click RestartButton");
        Assert.Equal("Are you sure you want to restart the race?", Text("DialogLabel"));
        GameObject oldCar = Car;
        // Confirming the restart replaces the car, restores time, and stays on the Race level.
        Run("click DialogOkButton", "wait 1");
        Assert.True(oldCar == null && Car != null);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(Levels.Race, Application.loadedLevel);

        // The tap skips the restarted race's intro before quitting to the menu, which unpauses
        // audio.
        Run("mouse 1 1 down", "mouse 1 1 up", "key Escape", "unkey Escape", "click QuitButton");
        Assert.Equal("Are you sure you want to quit the race?", Text("DialogLabel"));
        Run("click DialogOkButton", "wait 1");
        Assert.Equal(Levels.Menu, Application.loadedLevel);
        Assert.False(AudioListener.pause);
    }

    [Fact]
    public void MusicPlaysTheTracksInTurnShowsEachTitleAndStopsWhenOff()
    {
        ToRace();
        RaceAudioManager audio = Race.GetComponent<RaceAudioManager>();
        Assert.Equal("Neon Slide", audio.backgroundMusicSource.clip.name);
        Assert.False(Active("MusicTitle"));
        // After 4400 frames the second track starts and its title is shown, then hidden 260 frames
        // later.
        Engine.RunFrames(4400);
        Assert.Equal("Midnight Apex", audio.backgroundMusicSource.clip.name);
        Assert.Equal("Midnight Apex", Text("MusicTitleLabel"));
        Engine.RunFrames(260);
        Assert.False(Active("MusicTitle"));

        Restart();
        // With music off, the race's music source does not play.
        Run("click MusicOffCheckbox", "click OptionsOkButton");
        ToRace();
        Assert.False(Race.GetComponent<RaceAudioManager>().backgroundMusicSource.isPlaying);
    }

    [Fact]
    public void FormatTimeGivesMinutesSecondsAndHundredths()
    {
        ToRace();
        // 75.5 s is 1 minute, 15 seconds and 50 hundredths.
        Assert.Equal("01:15:50", Race.FormatTime(75.5f));
        Assert.Equal("10:00:00", Race.FormatTime(600f));
    }
}
