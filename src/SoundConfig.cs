/*
 * Sets up sound specs, each with its clips, pitch settings, mixer group and a set of pooled
 * AudioSources. Only the first SoundConfig to wake runs base.Awake and init; a later one skips
 * both. init builds the pools, then turns each spec's pool objects into its AudioSources. It
 * routes them to the spec's mixer group, activates them and parents them under this object.
 * getSource then hands those sources out in turn.
 */
using UnityEngine;
using UnityEngine.Audio;

[System.Serializable]
public class SoundSpecs : IListItem<SoundIds> {
    [SerializeField]
    public AudioClip[] sounds;

    [HideInInspector]
    public AudioSource[] sources;
    
    [SerializeField]
    public AudioMixerGroup audioMixerGroup;

    /// <summary>
    /// Index of the source last handed out by getSource.
    /// </summary>
    private int _currentIndex = 0;

    [SerializeField]
    public float Pitch = 1;

    [SerializeField]
    public float PitchShiftRangeFrom = 1;

    [SerializeField]
    public float PitchShiftRangeTo = 1;

    /// <summary>
    /// Moves to the next source before using it, so the first call returns index 1. With 3 sources
    /// the calls go 1, 2, 0, 1. The clip is set on the returned source, replacing whatever that
    /// source last held.
    /// </summary>
    public AudioSource getSource(AudioClip clip)
    {
        _currentIndex++;
        if (_currentIndex >= sources.Length)
        {
            _currentIndex = 0;
        }
        sources[_currentIndex].clip = clip;
        return sources[_currentIndex];
    }
}

public class SoundConfig : ListConfig<SoundSpecs, SoundIds> {
    protected override void Awake() {
        if(ListConfig<SoundSpecs, SoundIds>.instance == null) {
            base.Awake();
            init();
        }
    }
    private void init() {
        // Only limit dynamically generated sounds, so no poolSizes
        createPools(null);

        // Reads specs and pool through the component on the shared instance, not through this
        // object's fields.
        SoundConfig sounds = ListConfig<SoundSpecs, SoundIds>.instance.GetComponent<SoundConfig>();
        
        // Assign audio sources
        foreach(var spec in sounds.specs) {
            // One source per pooled object made for this spec's id.
            spec.sources = new AudioSource[sounds.pool[spec.id].Length];
            for(int i = 0; i < spec.sources.Length; i++) {
                spec.sources[i] = sounds.pool[spec.id][i].GetComponent<AudioSource>();
                spec.sources[i].outputAudioMixerGroup = spec.audioMixerGroup;

                spec.sources[i].gameObject.SetActive(true);
                spec.sources[i].transform.SetParent(gameObject.transform);
            }
        } 
    }
}
