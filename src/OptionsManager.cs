/*
 * Keeps game options in step among the options UI, the shared PersistentData object and
 * PlayerPrefsObscured storage. Loading reads storage into PersistentData, then copies those values
 * onto sliders and paired checkboxes; saving reads the UI back into PersistentData, then writes
 * everything to storage and commits it. Shadows end up off on both paths, whatever the UI shows.
 * Both paths dereference persistentData, which Awake finds by searching the scene.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
	public UISlider steerSensivitySld;
	public UISlider difficultySld;
	public UISlider musicVolumeSld;
	public UISlider soundsVolumeSld;
	
	public UICheckbox UnitKmhChk;
	public UICheckbox UnitMphChk;
	public UICheckbox leaderboardLocalChk;
	public UICheckbox leaderboardOnlineChk;
	public UICheckbox autoSubmitScoreOnChk;
	public UICheckbox autoSubmitScoreOffChk;
	public UICheckbox transmissionAutomaticChk;
	public UICheckbox transmissionManualChk;
	public UICheckbox throttleButtonChk;
	public UICheckbox throttleSliderChk;
	public UICheckbox steerButtonsChk;
	public UICheckbox steerTiltChk;
	public UICheckbox musicOnChk;
	public UICheckbox musicOffChk;
	public UICheckbox shadowsOnChk;
	public UICheckbox shadowsOffChk;

	public int activeCameraIndex;

	public PersistentData persistentData;
	
	private void Awake()
	{
		persistentData = (PersistentData) FindObjectOfType(typeof(PersistentData));
		// Loading is skipped when no PersistentData exists in the scene, since every load step
		// writes into it.
		if(persistentData != null)
		{
			LoadOptions();
			// Shadows are forced off after loading, overriding the stored value in PersistentData.
			persistentData.shadows = false;
		}
	}
	
	public void LoadOptions()
	{
        // Storage must be read first, because the UI below is filled from PersistentData, not from
        // storage.
        LoadOptionsFromPlayerPrefsObscured();
		
		steerSensivitySld.sliderValue = persistentData.steerSensivity;
		difficultySld.sliderValue = persistentData.difficulty;

		// Each option is a pair of checkboxes; only the one matching the stored value is checked
		// here, and the other is left as the UI has it.
		if(persistentData.UnitKmh) UnitKmhChk.isChecked = true;
		else UnitMphChk.isChecked = true;

		if(persistentData.leaderboardOnline) leaderboardOnlineChk.isChecked = true;
		else leaderboardLocalChk.isChecked = true;

		if(persistentData.autoSubmitScore) autoSubmitScoreOnChk.isChecked = true;
		else autoSubmitScoreOffChk.isChecked = true;

		if(persistentData.transmissionManual) transmissionManualChk.isChecked = true;
		else transmissionAutomaticChk.isChecked = true;

		if(persistentData.throttleSlider) throttleSliderChk.isChecked = true;
		else throttleButtonChk.isChecked = true;

		if(persistentData.steerTilt) steerTiltChk.isChecked = true;
		else steerButtonsChk.isChecked = true;
	
		if(persistentData.shadows) shadowsOnChk.isChecked = true;
		else shadowsOffChk.isChecked = true;
		
		musicVolumeSld.sliderValue = persistentData.musicVolume;
		soundsVolumeSld.sliderValue = persistentData.soundsVolume;
		if(persistentData.inGameMusic) musicOnChk.isChecked = true;
		else musicOffChk.isChecked = true;
		
		// Read straight from storage into this component's own copy, with 0 when nothing is saved;
		// SaveOptions copies it back to PersistentData.
		activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
	}
	
	public void SaveOptions()
	{
		// UI values go into PersistentData first because SaveOptionsToPlayerPrefsObscured writes
		// from there.
		persistentData.steerSensivity = steerSensivitySld.sliderValue;
		persistentData.difficulty = difficultySld.sliderValue;
		persistentData.musicVolume = musicVolumeSld.sliderValue;
		persistentData.soundsVolume = soundsVolumeSld.sliderValue;
		persistentData.inGameMusic = musicOnChk.isChecked;
		
		// Each two-way option is taken from one checkbox of its pair, so true means km/h, online
		// leaderboard, auto submit, manual gearbox, throttle slider and tilt steering.
		persistentData.UnitKmh = UnitKmhChk.isChecked;
		persistentData.leaderboardOnline = leaderboardOnlineChk.isChecked;
		persistentData.autoSubmitScore = autoSubmitScoreOnChk.isChecked;
		persistentData.transmissionManual = transmissionManualChk.isChecked;
		persistentData.throttleSlider = throttleSliderChk.isChecked;
		persistentData.steerTilt = steerTiltChk.isChecked;
		// Shadows are always saved as off, regardless of the checkboxes.
		persistentData.shadows = false;

		persistentData.activeCameraIndex = activeCameraIndex;
		
		SaveOptionsToPlayerPrefsObscured();
	}
	
	
	private void LoadOptionsFromPlayerPrefsObscured()
	{
        // The second arguments are defaults for keys never saved: mid sensitivity and difficulty,
        // full volumes, camera 0.
        persistentData.steerSensivity = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("steerSensivity", 0.5f);
        persistentData.difficulty = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("difficulty", 0.5f);
        persistentData.musicVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("musicVolume", 1f);
        persistentData.soundsVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("soundsVolume", 1);
        // Booleans are stored as strings and read with bool.Parse, which accepts the
        // "True"/"False" text written on save in any letter case but throws on any other string.
        persistentData.inGameMusic = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("inGame_Music", "true"));

        persistentData.UnitKmh = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("UnitKmh", "true"));
        persistentData.leaderboardOnline = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("leaderboardOnline", "true"));
        persistentData.autoSubmitScore = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("autoSubmitScore", "true"));
        persistentData.transmissionManual = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("transmissionManual", "false"));
        persistentData.throttleSlider = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("throttleSlider", "false"));
        persistentData.steerTilt = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("steerTilt", "true"));
		persistentData.shadows = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("shadows", "false"));
         
		persistentData.activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
	}
		
	private void SaveOptionsToPlayerPrefsObscured()
	{
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("steerSensivity",persistentData.steerSensivity);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("difficulty",persistentData.difficulty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("musicVolume",persistentData.musicVolume);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("soundsVolume",persistentData.soundsVolume);
        // Appending string.Empty turns the bool into "True" or "False", the form the loader parses
        // back; key names must match the loader's exactly, including inGame_Music.
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("inGame_Music",persistentData.inGameMusic + string.Empty);
        
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("UnitKmh",persistentData.UnitKmh + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("leaderboardOnline",persistentData.leaderboardOnline + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoSubmitScore",persistentData.autoSubmitScore + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("transmissionManual",persistentData.transmissionManual + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("throttleSlider",persistentData.throttleSlider + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("steerTilt",persistentData.steerTilt + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("shadows","false");
        
        CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("activeCameraIndex",persistentData.activeCameraIndex);

        // Commits all the writes above in one call.
        CodeStage.AntiCheat.PlayerPrefsObscured.Save();
	}
}
