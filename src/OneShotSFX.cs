/*
 * Plays the FMOD event named by sound once, at the object's position at the moment Play is called.
 */
using FMODUnity;
using UnityEngine;

public class OneShotSFX : MonoBehaviour
{
    public string sound;

    public void Play()
    {
        RuntimeManager.PlayOneShot(sound, transform.position);
    }
}
