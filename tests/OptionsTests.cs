/*
 * Checks the options panel: values saved with OK come back after a restart, the volume sliders act
 * before saving, and Cancel undoes them. The race then applies difficulty, steering sensitivity,
 * units, gearbox and control layout to the player's car and HUD. The same volume sliders are
 * reached from the menu and from the race's pause menu. The race checks read the car's components
 * once ToRace has reached "GO!".
 */
using UnityEngine;
using Xunit;

public class OptionsTests : Play
{
    [Fact]
    public void OptionsSavedWithOkAreShownAgainAfterARestartAndShadowsSaveOff()
    {
        // These are the defaults on a fresh prefs file.
        Assert.Equal(0.5f, Get<UISlider>("DifficultySlider").sliderValue);
        Assert.True(Get<UICheckbox>("KmhCheckbox").isChecked && Get<UICheckbox>("AutomaticCheckbox").isChecked);
        Assert.True(Get<UICheckbox>("ThrottleButtonsCheckbox").isChecked && Get<UICheckbox>("SteerTiltCheckbox").isChecked);

        Run("slide DifficultySlider 0.2", "slide SteerSensitivitySlider 0.9", "slide MusicVolumeSlider 0.6",
            "click MphCheckbox", "click LocalOptionCheckbox", "click AutoSubmitOffCheckbox", "click ManualCheckbox",
            "click ThrottleSliderCheckbox", "click SteerButtonsCheckbox", "click MusicOffCheckbox", "click ShadowsOnCheckbox",
            "click OptionsOkButton");
        // Restart saves the prefs and boots, so each value checked below is read back from the
        // prefs file.
        Restart();
        Assert.Equal(0.2f, Get<UISlider>("DifficultySlider").sliderValue);
        Assert.Equal(0.9f, Get<UISlider>("SteerSensitivitySlider").sliderValue);
        // The saved music volume is applied to the menu music at boot, so 0.6 shows on the intro
        // source.
        Assert.Equal(0.6f, Get<AudioSource>("MenuMusicIntro").volume);
        // ShadowsOnCheckbox was clicked, yet ShadowsOffCheckbox is the one checked after the
        // restart: shadows come back off.
        foreach (string box in new[] { "MphCheckbox", "LocalOptionCheckbox", "AutoSubmitOffCheckbox", "ManualCheckbox", "ThrottleSliderCheckbox", "SteerButtonsCheckbox", "MusicOffCheckbox", "ShadowsOffCheckbox" })
            Assert.True(Get<UICheckbox>(box).isChecked, box);
        // The 0.9 sensitivity came back, but no steerSensivity key exists, so it is stored under
        // another key.
        Assert.False(PlayerPrefs.HasKey("steerSensivity"));
    }

    [Fact]
    public void VolumeSlidersActAtOnceAndCancelPutsBackTheSavedValues()
    {
        // Sliders act at once: music volume on the loop source, sound volume on
        // AudioListener.volume.
        Run("slide MusicVolumeSlider 0.4", "slide SoundsVolumeSlider 0.5");
        Assert.Equal(0.4f, Get<AudioSource>("MenuMusicLoop").volume);
        Assert.Equal(0.5f, AudioListener.volume);
        // Cancel puts back the saved values, which are 1 on a fresh prefs file.
        Run("click OptionsCancelButton");
        Assert.Equal(1f, Get<AudioSource>("MenuMusicIntro").volume);
        Assert.Equal(1f, AudioListener.volume);

        ToRace();
        AudioSource music = Race.GetComponent<RaceAudioManager>().backgroundMusicSource;
        // The pause menu's options act the same way on the race's background music source.
        Run("key Escape", "unkey Escape", "click OptionsButton", "slide MusicVolumeSlider 0.2", "slide SoundsVolumeSlider 0.3");
        Assert.Equal(0.2f, music.volume);
        Assert.Equal(0.3f, AudioListener.volume);
        Run("click OptionsCancelButton");
        Assert.Equal(1f, music.volume);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void TheRaceAppliesTheOptionsToTheCarAndTheControls()
    {
        ToRace();
        CarDynamics dynamics = Car.GetComponent<CarDynamics>();
        // The default difficulty of 0.5 gives arcade strength 1 and steering multiplier 4; after
        // the restart, difficulty 0 and sensitivity 1 give 2 and 6.
        Assert.Equal(1f, Car.GetComponent<Arcader>().overallStrength);
        Assert.Equal(4f, dynamics.carController.steerInputMultiplier);
        Assert.True(Car.GetComponent<Drivetrain>().automatic && !Active("ShiftButtons"));
        Assert.True(((MobileCarController)dynamics.carController).accelerometerSteer);
        Assert.True(Active("HandbrakeButton") && !Active("LeftRightButtons") && !Active("HandbrakeRightButton"));
        Assert.True(Active("ButtonControls") && !Active("SliderControls"));
        // The handbrake-right button sits at y 228 with the default layout and at 60 with the
        // slider and button layout.
        Assert.Equal(228f, Object("HandbrakeRightButton").transform.localPosition.y);
        Car.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        Run("wait 1");
        // 10 m/s along x shows as 10 × 3.6 = 36 km/h; in MPH the same speed gives 10 × 2.237 ≈ 22.
        Assert.Equal("36\nkm/h", Text("Speed"));

        Restart();
        Run("slide DifficultySlider 0", "slide SteerSensitivitySlider 1", "click MphCheckbox", "click ManualCheckbox",
            "click ThrottleSliderCheckbox", "click SteerButtonsCheckbox", "click OptionsOkButton");
        ToRace();
        dynamics = Car.GetComponent<CarDynamics>();
        Assert.Equal(2f, Car.GetComponent<Arcader>().overallStrength);
        Assert.Equal(6f, dynamics.carController.steerInputMultiplier);
        Assert.True(!Car.GetComponent<Drivetrain>().automatic && Active("ShiftButtons"));
        Assert.False(((MobileCarController)dynamics.carController).accelerometerSteer);
        Assert.True(!Active("HandbrakeButton") && Active("LeftRightButtons") && Active("HandbrakeRightButton"));
        Assert.True(!Active("ButtonControls") && Active("SliderControls"));
        Assert.Equal(60f, Object("HandbrakeRightButton").transform.localPosition.y);
        Car.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
        Run("wait 1");
        Assert.Equal("22\nMPH", Text("Speed"));
    }
}
