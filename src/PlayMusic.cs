using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

// Class that manages music from an object
public class PlayMusic : MonoBehaviour
{
    public AudioClip music;             // Music to play
    public AudioMixerGroup group;       // Volume control group to use
    public float delay;                 // Musics active time delay
    public bool fadeIn;                 // Should music fade in?

    AudioSource _source;                // Audio source
    Hashtable _volumeArgs;              // FadeIn volume settings

    void Start () {
		
        // Tween from 0 to 1; volumeChanged is the iTween update callback applying each value.
        _volumeArgs = new Hashtable();      // Initialize Fade in settings
        _volumeArgs.Add("easeType", iTween.EaseType.linear);
        _volumeArgs.Add("from", 0f);
        _volumeArgs.Add("to", 1f);
        _volumeArgs.Add("onupdate", "volumeChanged");

        if (music)
        {
            // The source sits on a new, separate GameObject, not on this one.
            _source = Utils.add2DAudioSource(new GameObject(), group, music, true);                 // Create music source

            if (delay <= 0.0f)                                                                      // If there is no delay
            {
                playMusic();                                                                        // Play music
            }
            else                                                                                    // Otherwise
            {
                StartCoroutine(delayedPlay());                                                      // play it after the time
            }
        }
    }

    void volumeChanged(float volume)
    {
        _source.volume = volume;
    }

    void playMusic()
    {
        if (fadeIn)                                                                                 // If we should fade in
        {
            _source.volume = 0;                                                                     // Zero volume and tween it
            // The tween runs on this object, and the callback writes each value to the source.
            iTween.ValueTo(gameObject, _volumeArgs);
        }
        AudioManager.Instance.playMusic(_source);                                                   // Play the music
    }

    IEnumerator delayedPlay()
    {
        // Real-time wait, so the delay still ends while the game is paused.
        yield return new WaitForSecondsRealtime(delay);                                             // After time, play the music
        playMusic();
    }
}
