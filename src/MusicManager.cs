using UnityEngine;

/// <summary>
/// Plays the music. The source starts enabled as settingsMusic says, and the music starts with it.
/// </summary>
public class MusicManager : MonoBehaviour {
    public static MusicManager Instance;

    public AudioSource audioSource;
    public AudioClip clipMusic;

    //Awake
    void Awake() {
        //Set Instance
        Instance = this;
    }

    //Start
    void Start() {
        audioSource.enabled = GameManager.Instance.settingsMusic;
        if (GameManager.Instance.settingsMusic) {
            playMusic();
        }
    }

    public void playMusic() {
        audioSource.clip = clipMusic;
        audioSource.Play();
    }
}
