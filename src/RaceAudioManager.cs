/*
 * Plays race sound effects and a background music playlist. Start builds a child AudioSource for
 * each assigned clip, scales music by the volume stored in the PersistentData found in Awake, and
 * finds the title label and speaker icon. Update starts the next track whenever the music source
 * goes silent, shows the track title for five seconds, and stops the music when in-game music is
 * switched off. The slider and cancel handlers set the music source volume and the global listener
 * volume directly.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class RaceAudioManager : MonoBehaviour {
	public AudioClip raceCountDown;
	public AudioClip raceCheckPoint;
	public AudioClip raceStart;
	public AudioClip raceWon;
	public AudioClip raceLost;
	public AudioClip pointsEarned;
	public GameObject backgroundMusicTitle;
	public AudioClip[] backgroundMusic;
	public bool loopBackgroundMusic;
	public bool RandomizeBackgroundMusic;

	[HideInInspector]
	public AudioSource raceCountDownSource;
	[HideInInspector]
	public AudioSource raceCheckPointSource;
	[HideInInspector]
	public AudioSource raceStartSource;
	[HideInInspector]
	public AudioSource raceWonSource;
	[HideInInspector]
	public AudioSource raceLostSource;
	[HideInInspector]
	public AudioSource pointsEarnedSource;
	[HideInInspector]
	public AudioSource backgroundMusicSource;
	public float raceCountDownVolume = 1;
	public float raceCountDownPitch = 1;
	public float raceCheckPointVolume = 1;
	public float raceCheckPointPitch = 1;
	public float raceStartVolume = 1;
	public float raceStartPitch = 1;
	public float raceWonVolume = 1;
	public float raceWonPitch = 1;
	public float raceLostVolume = 1;
	public float raceLostPitch = 1;
	public float pointsEarnedVolume = 1;
	public float pointsEarnedPitch = 1;
	public float backgroundMusicVolume = 1;
	int musicIndex;
	public PersistentData persistentData;

	bool timerStarted;
	float timer;
	UILabel backgroundMusicLabel;
	UISprite speakerSprite;
	int randomIndex;
	int nextRandomIndex;

	/// <summary>
	/// Each sound gets its own child object named after the clip, at the given local position; the
	/// source ignores AudioListener.volume, so only its own volume scales it, and it plays here
	/// only when playImmediately is set.
	/// </summary>
	AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, float volume, float pitch, Vector3 position) {
		//Add an AudioSource component to hold the audio clip		
		GameObject audioObj = new GameObject(clip.name);
		
		audioObj.transform.parent = transform;
		audioObj.transform.localPosition = position;
		audioObj.transform.localRotation = Quaternion.identity;
		audioObj.AddComponent(typeof(AudioSource));
		audioObj.audio.clip = clip;
		
		//Min and Max Distance affect the distance that the sound stops fading out.
		audioObj.audio.minDistance = 4.0f;
		audioObj.audio.maxDistance =80.0f;
		audioObj.audio.volume = volume;
		audioObj.audio.pitch = pitch;
		audioObj.audio.playOnAwake = false;
		audioObj.audio.loop = loop;
		audioObj.audio.ignoreListenerVolume = true;
		if(playImmediately) audioObj.audio.Play();
		return audioObj.audio;
	}

	void Awake() {
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
	}
	void OnEnable() {
	}

	// Use this for initialization
	void Start () {
		// A source is built only for an assigned clip and only if none exists yet, so a source set
		// elsewhere is not duplicated.
		if(raceCountDown != null && raceCountDownSource == null) {
			raceCountDownSource = CreateAudioSource(raceCountDown, false, false, raceCountDownVolume, raceCountDownPitch, Vector3.zero);		
		}
		if(raceCheckPoint != null && raceCheckPointSource == null) {
			raceCheckPointSource = CreateAudioSource(raceCheckPoint, false, false, raceCheckPointVolume, raceCheckPointPitch, Vector3.zero);	
		}
		if(raceWon != null && raceWonSource == null) {
			raceWonSource = CreateAudioSource(raceWon, false, false, raceWonVolume, raceWonPitch, Vector3.zero);	
		}
		if(raceLost != null && raceLostSource == null) {
			raceLostSource = CreateAudioSource(raceLost, false, false, raceLostVolume, raceLostPitch, Vector3.zero);	
		}
		if(raceStart != null && raceStartSource == null) {
			raceStartSource = CreateAudioSource(raceStart, false, false, raceStartVolume, raceStartPitch, Vector3.zero);
		}
		if(pointsEarned != null && pointsEarnedSource == null) {
			pointsEarnedSource = CreateAudioSource(pointsEarned, false, false, pointsEarnedVolume, pointsEarnedPitch, Vector3.zero);
		}
		// The music source exists only when a PersistentData was found, which lets Update read
		// persistentData without its own check; it is loaded with the first track but not started,
		// and Update's first pass calls PlayMusic.
		if(backgroundMusic.Length > 0 && persistentData != null) {
			// Scales the Inspector volume by the saved setting, so 1 times 0.6 gives 0.6.
			backgroundMusicVolume *= persistentData.musicVolume;
			backgroundMusicSource = CreateAudioSource(backgroundMusic[0], false, false, backgroundMusicVolume, 1, Vector3.zero);
		}
		if(backgroundMusicTitle != null) {
			backgroundMusicLabel = backgroundMusicTitle.GetComponentInChildren<UILabel>();
			speakerSprite = backgroundMusicTitle.GetComponentInChildren<UISprite>();
		}
	}

	void PlayMusic() {
		if(RandomizeBackgroundMusic) {
			// Draws once more if the pick repeats the last track, which makes a repeat less likely
			// but still possible.
			nextRandomIndex = Random.Range(0, backgroundMusic.Length);
			if(backgroundMusic.Length > 1 && nextRandomIndex == randomIndex) {
				nextRandomIndex = Random.Range(0, backgroundMusic.Length);
			}
			randomIndex = nextRandomIndex;
			backgroundMusicSource.clip = backgroundMusic[randomIndex];
		} else {
			backgroundMusicSource.clip = backgroundMusic[musicIndex];
		}
		if(backgroundMusicTitle != null) {
			backgroundMusicTitle.SetActive(true);
			backgroundMusicLabel.text = backgroundMusicSource.clip.name;
			if(speakerSprite != null) {
				// Moves the speaker icon left by half the label's scaled width plus half the
				// icon's width, so it sits beside the title text.
				speakerSprite.transform.localPosition = new Vector3(-(backgroundMusicLabel.relativeSize.x * backgroundMusicLabel.transform.localScale.x * 0.5f + speakerSprite.transform.localScale.x * 0.5f), speakerSprite.transform.localPosition.y, speakerSprite.transform.localPosition.z);
			}
			// Restarts the five-second countdown in Update that hides the title again.
			timer = 0;
			timerStarted = true;
		}
		backgroundMusicSource.Play();
		// musicIndex advances even in random mode, so it counts plays and limits how many tracks
		// play before the end check.
		musicIndex++;
	}
	void Update() {
		// Nothing here runs while the listener is paused, so neither the title timer nor track
		// changes advance.
		if(backgroundMusicSource != null && !AudioListener.pause) {
			if(persistentData.inGameMusic) {
				if(timerStarted) {
					timer += Time.deltaTime;
					if(timer >= 5) {
						if(backgroundMusicTitle != null) {
							backgroundMusicTitle.SetActive(false);
						}
						timerStarted = false;
					}
				}
				if(!backgroundMusicSource.isPlaying) {
					// musicIndex equal to the track count means every slot has played. With
					// looping, stepping it back one makes PlayMusic replay the last slot in order
					// mode and push the count back to the end: with 3 tracks, 3 becomes 2, track 2
					// plays, and the count is 3 again. In random mode a fresh random track is
					// picked instead. Without looping the music stays silent.
					if(musicIndex == backgroundMusic.Length) {
						if(loopBackgroundMusic) {
							musicIndex = backgroundMusic.Length - 1;
							PlayMusic();
						}
					} else {
						PlayMusic();
					}
				}
			} else {
				if(backgroundMusicSource.isPlaying) {
					backgroundMusicSource.Stop();
				}
				if(backgroundMusicTitle != null) {
					backgroundMusicTitle.SetActive(false);
				}
			}
		}
	}
	void OnSliderMusicVolumeChange(float stepValue) {
		if(backgroundMusicSource != null) {
			// Writes the slider value straight to the source, replacing the volume scaled in
			// Start.
			backgroundMusicSource.volume = stepValue;
		}
	}
	void OnSliderSoundsVolumeChange(float stepValue) {
		// Sources built by CreateAudioSource ignore the listener volume, so this changes only
		// other audio.
		AudioListener.volume = stepValue;
	}
	void OnCancelVolumeChange() {
		if(backgroundMusicSource != null) {
			// Restores both volumes from the saved settings when a change is abandoned.
			backgroundMusicSource.volume = persistentData.musicVolume;
		}
		if(persistentData != null) {
			AudioListener.volume = persistentData.soundsVolume;
		}
	}
}
