/*
 * Pauses and resumes the AudioSource held by the assigned CarAudio component.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
    public CarAudio carAudio;

    public void Pause() {
        carAudio.audioSource.Pause();
    }

    public void UnPause() {
        carAudio.audioSource.UnPause();
    }
}
