using UnityEngine;

// Class that specifies how a button should sound on press
public class ButtonSound : MonoBehaviour
{
    public SoundIds sound;                  // Sound played when button is pressed

    // Use this for initialization
    void Start () {
		
	}
	
    public void playSound()
    {
        if (sound != SoundIds.SOUND_NONE)
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(sound));
            }
        }
    }

}
