/*
 * Plays the engine and star sounds through the two AudioSources set on this object, reading the
 * stored SOUND setting on every call, so a change of the setting applies to the next sound at
 * once.
 */
using UnityEngine;

public class SoundManger : MonoBehaviour
{
    public static SoundManger instance;

    public AudioSource engineAudio;
    public AudioSource starAudio;

    void Awake()
    {
        instance = this;
    }

    // Sounds play only while "SOUND", stored by UIManager.OnSoundOnOff, is ON.
    public void EngineSound()
    {
        if (PlayerPrefs.GetString("SOUND") == "ON")
        {
            engineAudio.Play();
        }
    }

    public void StarSound()
    {
        if (PlayerPrefs.GetString("SOUND") == "ON")
        {
            starAudio.Play();
        }
    }
}
