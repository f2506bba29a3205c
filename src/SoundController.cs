/*
 * Plays background music and one-shot sound effects, and registers itself in Library.sound on
 * Awake. Menu music is a single clip. Game music is picked at random from musics without repeats
 * until every clip has played, and then the register is cleared. Each effect gets a fresh instance
 * of audioSourceObject, which is destroyed when the clip ends.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
    [SerializeField]
    private GameObject audioSourceObject;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip click, menuMusic;
    [SerializeField]
    private AudioClip[] musics;
    [SerializeField]
    private bool[] playedMusic;
    private bool musicEnabled = true;
    private int amountOfPlayedSongs;


    private void Awake() {
        Library.sound = this;
        RestartSongsRegister();
        Play(SceneName.Menu);
    }

    public void EnableMusic(bool value) {
        if (value == musicEnabled) 
            return;

        musicEnabled = value;

        if (value)
            audioSource.Play();
        else
            Stop();
    }


    private void RestartSongsRegister() {
        playedMusic = new bool[musics.Length];
        amountOfPlayedSongs = 0;
    }


    public void Play(SceneName sceneName) {
        if (!musicEnabled) 
            return;

        AudioClip clip = null;
        switch (sceneName) {
            case SceneName.Menu:
                clip = menuMusic;
                break;
            case SceneName.Game:
                int number;
                // Redraws until an unplayed index comes up; one is always free because the
                // register is cleared as soon as the last clip is marked. For example, with 3
                // clips, after 2 plays only one index can end the loop.
                do {
                    number = Random.Range(0, musics.Length);
                } while (playedMusic[number]);

                playedMusic[number] = true;
                clip = musics[number];

                if (++amountOfPlayedSongs == musics.Length) {
                    RestartSongsRegister();
                }
                break;
        }

        // Leaves an identical clip that is already playing alone, so reopening the menu does not
        // restart its music.
        if (audioSource.isPlaying && audioSource.clip == clip)
            return;

        audioSource.clip = clip;
        audioSource.Play();
    }

    public void Stop() {
        audioSource.Stop();
    }

    private AudioClip GetAudioClip(string name) {
        foreach (AudioClip clip in musics) 
            if (clip.name == name)
                return clip;

        return null;
    }


    public void Play(AudioClip clip) {
        GameObject gameObject = Instantiate(audioSourceObject);
        AudioSource source = gameObject.GetComponent<AudioSource>();

        source.clip = clip;
        source.Play();

        Destroy(gameObject, clip.length);
    }

    public void PlayClick() {
        Play(click);
    }
}
