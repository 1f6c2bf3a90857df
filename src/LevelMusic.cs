/*
 * Creates up to two music sources for the current session planet, calm and combat, and registers
 * both with the AudioManager. Each frame it then fades them: combat music starts silent and rises
 * only while the level reports combat, calm music rises while the game runs, and both fade out
 * once the LevelController reports the game is no longer running.
 */
using UnityEngine;
using UnityEngine.Audio;

// Class that plays level (planet) music
public class LevelMusic : MonoBehaviour {
    AudioSource combatAudio;                    // Combat music
    AudioSource _calmAudio;                     // Calm music

    public AudioMixerGroup explorationGroup;    // Exploration volume control group
    public AudioMixerGroup combatGroup;         // Combat volume control group

    LevelController _controller;                // Level controller

    // Initialization
    private void Start()
    {
        _controller = GetComponent<LevelController>();
        // Each clip is optional; a planet without a calm or combat clip gets no source for it, and
        // Update checks each source before touching it.
        AudioClip c = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).calmMusic;
        if (c)
        {
            _calmAudio = Utils.add2DAudioSource(gameObject, explorationGroup, c, true);
            AudioManager.Instance.playMusic(_calmAudio);
            
        }

        c = ListConfig<LevelSpecs, PlanetIds>.getSpecs(GameData.Instance.getSessionPlanet()).combatMusic;
        if (c)
        {
            combatAudio = Utils.add2DAudioSource(gameObject, combatGroup, c, true);
            // Combat music starts playing at zero volume, so entering combat later only raises its
            // volume instead of starting playback.
            combatAudio.volume = 0;
            AudioManager.Instance.playMusic(combatAudio);
        }
    }
	
    // Update is called once per frame
	private void Update () {

        if (_controller.gameRunning == false)
        {

            if (combatAudio && combatAudio.volume > 0)                              // Fade out
            {
                // Unscaled time keeps this fade going when the time scale is zero; at 2 per
                // second, a volume of 1 is gone in half a second.
                combatAudio.volume -=Time.unscaledDeltaTime * 2;
            }

            if (_calmAudio && _calmAudio.volume > 0)                                // Fade out
            {
                _calmAudio.volume -= Time.unscaledDeltaTime * 2;
            }
        }
        else
        {
            if (combatAudio)
            {
                if (LevelInfo.Instance.isInCombat())                                    // If we are in combat
                {
                    if (combatAudio.volume < 1)
                    {
                        // Scaled time is used while the game runs: combat music rises from 0 to 1
                        // in one second but, at 0.2 per second, takes five seconds to fade back to
                        // 0.
                        combatAudio.volume += Time.deltaTime;                           // Fade in
                    }
                }
                else
                {
                    if (combatAudio.volume > 0)
                    {
                        combatAudio.volume -= Time.deltaTime * 0.2f;                    // Fade out
                    }
                }
            }

            if (_calmAudio && _calmAudio.volume < 1)                                     // Fade in
            {
                _calmAudio.volume += Time.deltaTime * 2;
            }
        }
    }
}
