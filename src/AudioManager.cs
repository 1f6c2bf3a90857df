using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

// Class that manages sounds, sound volume etc.
public class AudioManager : MonoBehaviour
{
    public List<AudioSource> _sounds;       // All managed sounds
    public List<AudioSource> _musics;       // all managed musics

    float _cleanUpStamp;                    // When was the last check to delete sounds that were played

    static GameObject instance = null;      // The singleton instance of the audio manager

    // Get the singleton instance
    public static AudioManager Instance
    {
        // Returns null when no manager exists yet, so callers such as ButtonSound check for it.
        get
        {
            if (instance)
            {
                return instance.GetComponent<AudioManager>();
            }
            return null;
        }
    }

    // Ease of use
    void Awake()
    {
        if (!instance)                                              // If I am not a singleton
        {
            instance = gameObject;                                  // Take it over
            DontDestroyOnLoad(gameObject);                          // Don't destroy me in scene changes
            
            // The manager lives across scenes and is hidden from the hierarchy.
            instance.hideFlags =
                HideFlags.HideInHierarchy;
            
            _sounds = new List<AudioSource>();
            _musics = new List<AudioSource>();

            _cleanUpStamp = Time.time;
        }
        else
        {
            // A second manager brought by a later scene is destroyed so only one is ever active.
            Destroy(gameObject);
        }

    }

    // Dont keep garbage
    void OnDestroy()
    {
        if (instance == gameObject)                                 // If I am the singleton instance
        {
            instance = null;                                        // Remove me from the singleton property
        }
    }

    // Called when sound or music settings are updated
    public void settingsChanged()
    {
        foreach(AudioSource a in _sounds)
        {
            if (a != null)
            {
                a.mute = !GameData.Instance.isSoundEnabled();       // Set mute trait
            }
        }

        foreach(AudioSource a in _musics)
        {
            if (a != null)
            {
                a.mute = !GameData.Instance.isMusicEnabled();       // set mute trait
            }
        }
    }

    // Play music by enum id
    public void playMusic(SoundIds id)
    {
        SoundSpecs spec = ListConfig<SoundSpecs, SoundIds>.getSpecs(id);                            // Get info of sound
        playMusic(spec.getSource(spec.sounds[Random.Range(0, spec.sounds.Length)]));                // Play it
    }
    // Play music by audio source
    public void playMusic(AudioSource music)
    {
        if (music.outputAudioMixerGroup == null)                                            // If this music doesn't use audiomixer
        {
            Debug.LogWarning("Playing " + music + " which doesn't use AudioMixer");         // Warn
        }

        if (GameData.Instance.isMusicEnabled() == false)                                    // If music is disabled
        {
            music.mute = true;                                                              // mute it
        }

        _musics.Add(music);                                                                 // Register managed music
        music.Play();                                                                       // Play music
    }

    // Play sound by enum id
    public void playSound(SoundIds id)
    {

        if (id != SoundIds.SOUND_NONE)
        {
            playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));
        }
    }

    // Play sound by sound specs
    public void playSound(SoundSpecs specs)
    {
        playSound(specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]), specs.Pitch, specs.PitchShiftRangeFrom, specs.PitchShiftRangeTo);
    }

    // Play sound with or without shifting the pitch
    public void playSound(AudioSource sound, float Pitch = 1.0f, float PitchShiftRangeFrom = 1.0f, float PitchShiftRangeTo = 1.0f)
    {
        if (sound.outputAudioMixerGroup == null)                                            // If this sound doesn't use audiomixer
        {
            Debug.LogWarning("Playing " + sound + " which doesn't use AudioMixer");         // Warn
        }

        if (GameData.Instance.isSoundEnabled()==false)                                      // If sound is disabled
        {
            sound.mute = true;                                                              // mute it
        }

        _sounds.Add(sound);                                                                 // Register managed sound

        float pitch = Pitch;

        // The random factor multiplies the base Pitch, so Pitch 1 with a range of 0.9 to 1.1
        // yields 0.9 to 1.1.
        if (PitchShiftRangeFrom != 1.0f || PitchShiftRangeTo != 1.0f)
        {
            float p = Random.Range(PitchShiftRangeFrom, PitchShiftRangeTo);
            pitch *= p;
        }

        // A pitch of exactly 1 is left alone and the source keeps its current pitch.
        if (pitch != 1.0f)
        {
            sound.pitch = pitch;
        }

        sound.Play();                                                               // Play sound
    }

    // Stop playing sound by enum
    public void stopSound(SoundIds id)
    {
        if (id != SoundIds.SOUND_NONE)
        {
            stopSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(id));               // Get spec
        }
    }

    // Stop playing sound by specifications
    public void stopSound(SoundSpecs specs)
    {
        // A random clip of the spec is picked, and all sounds whose names contain its name are
        // stopped.
        stopSound(specs.getSource(specs.sounds[Random.Range(0, specs.sounds.Length)]));    // stop the sound
    }

    // Stop playing sound with this sound
    public void stopSound(AudioSource sound)
    {
        // Matching is by name substring, so one stop can halt several sources that share part of a
        // name.
        List<AudioSource> l = _sounds.FindAll(x => x.name.Contains(sound.name));        // find all sounds with same name

        if (l.Count > 0)
        {
            foreach (AudioSource o in l)
            {
                o.Stop();                                                   // Stop them all
            }
        }
    }

    // Register on scene loaded to stop and remove all managed sounds
    void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    //  On each scene loaded we want to remove the managed sounds
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        for (int i = _sounds.Count - 1; i >= 0; i--)                                    // Check each managed sound
        {
            if (_sounds[i] != null)                                                     
            {
                if (_sounds[i].isPlaying)
                {
                    _sounds[i].Stop();                                                  // Stop it
                }
            }

            _sounds.RemoveAt(i);                                                        // Remove it
        }
    }
    
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {

        // Finished or destroyed sounds are pruned every 5 seconds; walking backwards keeps indices
        // valid while removing.
        if (Time.time - _cleanUpStamp > 5)                  // Every 5 seconds
        {
            _cleanUpStamp = Time.time;                      // Update stamp

            for (int i = _sounds.Count - 1; i >= 0; i--)    // Check each managed sound
            {
                if (_sounds[i] == null || _sounds[i].isPlaying == false)        // If not playing or non existant
                {
                    _sounds.RemoveAt(i);                                        // Remove sound
                }
            }
        }
    }
}
