/*
 * Plays the rumble or unrumble clip on the object's AudioSource, cached in Start; each call swaps
 * the clip and restarts playback.
 */
using UnityEngine;

public class RumbleClipManager : MonoBehaviour
{
    public AudioClip rumble;

    public AudioClip unrumble;

    private AudioSource _audioSource;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void PlayRumble()
    {
        _audioSource.clip = rumble;
        _audioSource.Play();
    }

    public void PlayUnrumble()
    {
        _audioSource.clip = unrumble;
        _audioSource.Play();
    }
}
