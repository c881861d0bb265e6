/*
 * Checks the main menu from boot: the music handing over from intro to loop, the unlock and cash
 * counters, and a rating prompt postponed from a race. It also covers renaming, the car and track
 * choosers, and the rate, share and exit buttons. Each test works through Play's click and wait
 * commands and reads labels, audio sources and PersistentData or MenuManager fields. Restart saves
 * the prefs and boots again, so any value read after it came back from the prefs file.
 */
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void MenuStartPlaysTheIntroThenTheLoopAndShowsTheProfile()
    {
        AudioSource intro = Get<AudioSource>("MenuMusicIntro"), loop = Get<AudioSource>("MenuMusicLoop");
        Assert.True(intro.isPlaying);
        // The loop starts scheduled and muted so it can follow the intro; 50 frames later it is
        // unmuted, and after 360 more the intro has stopped and the loop plays alone.
        Assert.True(loop.isScheduled && loop.mute);
        Run("wait 50");
        Assert.False(loop.mute);
        Run("wait 360");
        Assert.False(intro.isPlaying);
        Assert.True(loop.isPlaying && !loop.isScheduled);
        Assert.Equal("2/3", Text("CarsUnlocked"));
        Assert.Equal("3/4", Text("TracksUnlocked"));

        // Cash is read from the "cash" pref at boot and shown with a dollar sign, so 740 becomes
        // "740$".
        PlayerPrefs.SetInt("cash", 740);
        Restart();
        Assert.Equal("740$", Text("Cash"));
    }

    [Fact]
    public void RatingPromptDueDuringARaceIsShownBackAtTheMenu()
    {
        ToRace();
        // Entering a race only sets the flag; the prompt appears once the menu is back, and the
        // flag is then cleared.
        Assert.True(Data.shouldPromptLater);
        Assert.DoesNotContain(Engine.Printed, line => line.Contains("UniRate"));
        Race.QuitRace();
        Run("wait 1");
        Assert.Contains(Engine.Printed, line => line.Contains("UniRate: Rate this game?"));
        Assert.False(Data.shouldPromptLater);
    }

    [Fact]
    public void RenamingShowsTheNameInBothLabelsKeepsItAndIgnoresAnEmptyOne()
    {
        Run("type PlayerName Sideways Sam", "click SaveNameButton");
        Assert.Equal("Sideways Sam", Text("WelcomePlayerName"));
        // An empty welcome name is ignored, so the stored name stays Sideways Sam.
        Run("type WelcomePlayerName", "click SaveWelcomeNameButton");
        Assert.Equal("Sideways Sam", Data.playerName);
        Run("type WelcomePlayerName Kei", "click SaveWelcomeNameButton");
        Restart();
        Assert.Equal("Kei", Text("PlayerName"));
        Assert.Equal("Kei", Text("WelcomePlayerName"));
    }

    [Fact]
    public void CarChoiceWrapsShowsLocksSpecsInTheChosenUnitsAndResetsALockedCar()
    {
        Run("click RaceButton");
        Assert.Equal("Kaze GT", Text("SelectionName"));
        Assert.False(Active("Locker"));
        Assert.Contains("210 Nm at 5600 RPM", Text("CarSpecsValues"));
        Assert.Contains("1240 Kg", Text("CarSpecsValues"));
        // LeftArrow from the first car wraps to Shogun X, the locked one, which shows the locker
        // and dashes for specs.
        Run("click LeftArrow");
        Assert.Equal("Shogun X", Text("SelectionName"));
        Assert.True(Active("Locker"));
        Assert.StartsWith("   -\n", Text("CarSpecsValues"));
        // Selecting a locked car opens the buy panel instead of moving on.
        Run("click SelectButton");
        Assert.True(Active("BuyPanel"));
        Run("click RightArrow");
        Assert.Equal("Kaze GT", Text("SelectionName"));

        // With MPH chosen, the car after Kaze GT shows its torque in ft lb and its weight in lbs.
        Run("click MphCheckbox", "click OptionsOkButton", "click RightArrow", "click CarSpecsButton");
        Assert.True(Active("CarSpecsValues"));
        Assert.Contains("309 ft lb at 4800 RPM", Text("CarSpecsValues"));
        Assert.Contains("3036 lbs", Text("CarSpecsValues"));
        // This RightArrow comes round to the locked Shogun X again, so leaving with Back resets
        // selectedVehicle to 0.
        Run("click RightArrow", "click BackButton");
        Assert.Equal(0, Data.selectedVehicle);
    }

    [Fact]
    public void TrackChoiceSetsTheModeAndLoadsTheTrackWithItsData()
    {
        Run("click RaceButton", "click SelectButton");
        // The first track is the free-ride Training Ground, which hides the mode pair; the next
        // track shows it with race preselected.
        Assert.Equal("Training Ground", Text("SelectionName"));
        Assert.True(Data.trackFreerideMode);
        Assert.False(Active("ModePair"));
        Run("click RightArrow");
        Assert.True(Active("ModePair") && Get<UICheckbox>("RaceCheckbox").isChecked);
        Assert.False(Menu.freerideMode);
        // Two LeftArrows from track 1 wrap to the locked Mountain Pass, so selecting it asks to
        // buy. After buying, LeftArrow moves to the reverse track, where free ride is chosen.
        Run("click LeftArrow", "click LeftArrow");
        Assert.Equal("Mountain Pass", Text("SelectionName"));
        Run("click SelectButton");
        Assert.True(Active("BuyPanel"));
        Run("click BuyOkButton", "click LeftArrow", "click FreerideCheckbox");
        Assert.True(Menu.freerideMode);
        Run("click BackButton");
        // Going back to car selection restores race mode and clears the free-ride flag.
        Assert.True(Menu.carSelection && Menu.raceMode && !Data.trackFreerideMode);
        Assert.True(Get<UICheckbox>("RaceCheckbox").isChecked);

        // Choosing the car and then the track loads the Race level and fills PersistentData with
        // the reverse track's name, id, two laps and inverse direction.
        Run("click SelectButton", "click SelectButton", "wait 1");
        Assert.Equal(Levels.Race, Application.loadedLevel);
        Assert.Equal("Harbour Loop Reverse", Data.trackName);
        Assert.Equal("harbour_reverse", Data.trackId);
        Assert.Equal(2, Data.trackNumberOfLaps);
        Assert.True(Data.trackInverseDirection && Data.inGame && !Data.trackFreerideMode);
    }

    [Fact]
    public void LeavingRatingAndSharing()
    {
        Run("click RateButton", "click FacebookButton");
        // The store link still carries the placeholder bundle id.
        Assert.Contains("[OpenURL] market://details?id=YOUR_BUNDLE_ID", Engine.Printed);
        Assert.Contains(Engine.Printed, line => line.StartsWith("[OpenURL] https://www.facebook.com/"));
        Run("key Escape", "unkey Escape");
        Assert.True(Active("ExitPanel"));
        Run("click ExitYesButton");
        Assert.True(Engine.QuitRequested);
    }
}
